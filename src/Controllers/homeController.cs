/*
 * Renders the home, about and contact pages, each setting a title and navigation link targets in
 * ViewBag before returning its view; a posted contact form is saved as an unseen message and
 * answered with a redirect home.
 */
using System;
using System.Web;
using System.Web.Mvc;
using MvcApplication1.Models;

using Microsoft.EntityFrameworkCore;

namespace MvcApplication1.Controllers
{
    public class homeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "Ad's Globe a free classified Ad's Website buy and sell easily";
            // The current page's own link is left empty; these targets lack a leading slash, so
            // they resolve against the page's URL.
            ViewBag.Home = "";
            ViewBag.About = "home/about";
            ViewBag.Contact = "home/contact";
            ViewBag.SignIn = "account/signin";
            ViewBag.SignUp = "account/signup";
            return View();
        }

        [HttpPost]
        public ActionResult saveMessage(Messages msg) {
            Database1Entities db = new Database1Entities();
            
            Messages m = new Messages();
            // Fields are read straight from the request by form field name.
            m.Name = Request["Name"];
            m.Email = Request["Email"];
            m.Subject = Request["Subject"];
            m.Msg = Request["Msg"];
            // New messages start unseen.
            m.seen = false;
            
            db.Messages1.Add(m);
            db.SaveChanges();
            // Redirecting after the post keeps a reload from submitting the form again.
            return RedirectToAction("Index");
        }
        public ActionResult About()
        {
            ViewBag.Home = "/";
            ViewBag.About = "";
            ViewBag.Contact = "contact";
            ViewBag.SignIn = "/account/signin";
            ViewBag.SignUp = "/account/signup";
            ViewBag.Title = "About Ad's Globe";
            return View();
        }

        public ActionResult Contact()
        {
            ViewBag.Home = "/";
            ViewBag.About = "about";
            ViewBag.Contact = "";
            ViewBag.SignIn = "/account/signin";
            ViewBag.SignUp = "/account/signup";
            ViewBag.Title = "Contact Ad's Globe";
            return View();
        }
    }
}
