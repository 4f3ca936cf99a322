#!/usr/bin/env bash
# Builds and starts the site on port 8090, runs the tests in tests/ against it, stops the site.
cd "$(dirname "$0")"
dotnet build tests -v q -nologo || exit 1
PORT=8090 setsid ./start.sh > site.log 2>&1 &
trap "kill -- -$! 2>/dev/null" EXIT
for i in $(seq 150); do curl -sf -m 300 -o /dev/null http://127.0.0.1:8090/ && break; sleep 2; done
SITE=http://127.0.0.1:8090/ dotnet test tests --no-build
