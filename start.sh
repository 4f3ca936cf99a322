#!/usr/bin/env bash
# Builds and serves the site on http://127.0.0.1:${PORT:-8080}/ (nginx in front of fastcgi-mono-server4).
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FCGI=$((PORT + 1000))
dotnet build src -v q -nologo
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    client_max_body_size 4m;
    client_body_temp_path $run;
    fastcgi_temp_path $run;
    server {
        listen 127.0.0.1:$PORT;
        root $PWD/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI;
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/:$PWD/src/ /socket=tcp:127.0.0.1:$FCGI &
nginx -p "$run" -c "$run/nginx.conf" &
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
trap exit INT TERM
wait
