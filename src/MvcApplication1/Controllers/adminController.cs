/*
 * Guards an admin area with a session check that runs before every action in this controller and
 * sends anyone whose session admin value doesn't match a fixed string to the account signup
 * action. The dashboard loads all users, posts and messages with their counts, and the two delete
 * actions each remove one record by key before returning to the dashboard.
 */
using MvcApplication1.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace MvcApplication1.Controllers
{
    public class adminController : Controller
    {
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // A missing session entry casts to null, fails this comparison and so redirects.
            if ((string)Session["admin"] != "admin@classifieds.example")
            {
                // Setting Result short-circuits the request, so the requested action never runs.
                filterContext.Result = RedirectToAction("signup", "account");
            }
        }

        public ActionResult dashboard()
        {
            Database1Entities ctx = new Database1Entities();
            var users = ctx.Users.ToList();
            ViewBag.users = users;

            var posts = ctx.TimeLines.ToList();
            ViewBag.posts = posts;

            var messages = ctx.Messages1.ToList();
            ViewBag.messages = messages;
            // Counts come from the lists already loaded, with no extra database queries.
            ViewBag.count = messages.Count();
            ViewBag.postCount = posts.Count();
            ViewBag.userCount = users.Count();
            return View();
        }

        public ActionResult deletePost(int Id)
        {
            Database1Entities ctx = new Database1Entities();
            TimeLine post = ctx.TimeLines.Find(Id);
            ctx.TimeLines.Remove(post);
            // The removal is committed before redirecting, so the reloaded dashboard no longer
            // lists the post.
            ctx.SaveChanges();
            return RedirectToAction("dashboard");
        }
        public ActionResult deleteUser(int Id)
        {
            Database1Entities ctx = new Database1Entities();
            User user = ctx.Users.Find(Id);
            ctx.Users.Remove(user);
            ctx.SaveChanges();
            return RedirectToAction("dashboard");
        }
    }
}
