/*
 * Serves the classified-ad listing pages and the item search. Each category action queries the
 * TimeLines table for one fixed category string and then redirects to loadedItems with that string
 * as the category query value. loadedItems fetches the list again through the injected
 * itemImplementation and renders it. The search form posts to searchResult, which redirects to
 * loadedItems1, and that returns the matches as JSON.
 */
using MvcApplication1.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace MvcApplication1.Controllers
{
    public class ItemsController : Controller
    {
        /// <summary>
        /// Set once by the constructor and used only by loadedItems and loadedItems1, which get
        /// their lists from it.
        /// </summary>
        itemImplementation itemImp;
        public ItemsController(itemImplementation itemImp)
        {
            this.itemImp = itemImp;
        }
        // GET: Items/loadedItems
        public ActionResult loadedItems()
        {
            // Layout values for the page title and the navigation links, set before the data is
            // fetched so both outcomes below have them.
            ViewBag.Title = "Ad's Globe a free classified Ad's Website buy and sell easily";
            ViewBag.Home = "/";
            ViewBag.About = "/home/about";
            ViewBag.Contact = "/home/contact";
            ViewBag.SignIn = "/account/signin";
            ViewBag.SignUp = "/account/signup";
            // Taken straight from the query string, so it is null when no category parameter is
            // present, and it is passed on unchanged.
            string id = Request.QueryString["category"];
            List<TimeLine> data = itemImp.loadedItems(id);
            // A non-null list goes into ViewBag.data for the view; a null result from
            // itemImplementation sends the user away instead of rendering.
            if (data != null)
            {
                ViewBag.data = data;
                return View();
            }
            return RedirectToAction("/");
        }

        // GET: vehicle
        public ActionResult vehicle()
        {
            Database1Entities db = new Database1Entities();
            var timeLine = db.TimeLines;
            // Matching is exact string equality, and ToList runs the query right away.
            List<TimeLine> data = timeLine.Where(x => x.Category == "vehicles").ToList();
            if (data != null)
            {
                ViewBag.data = data;
            }
            else
            {
                return RedirectToAction("/");
            }
            // Produces a request like /Items/loadedItems?category=vehicles, and loadedItems reads
            // that value back from the query string.
            return RedirectToAction("loadedItems", new { category = "vehicles" });
        }

        //GET: mobile

        public ActionResult mobile()
        {
            Database1Entities db = new Database1Entities();
            var timeLine = db.TimeLines;
            List<TimeLine> data = timeLine.Where(x => x.Category == "mobile").ToList();
            ViewBag.data = data;
            // The redirect carries the same string as the filter above, so the filter and the
            // category shown stay paired.
            return RedirectToAction("loadedItems", new { category = "mobile" });
        }


        //GET: furnitue

        public ActionResult furniture()
        {
            Database1Entities db = new Database1Entities();
            var timeLine = db.TimeLines;
            List<TimeLine> data = timeLine.Where(x => x.Category == "furniture").ToList();
            ViewBag.data = data;
            return RedirectToAction("loadedItems", new { category = "furniture" });
        }

        //GET: bicycles

        public ActionResult bicycles()
        {
            Database1Entities db = new Database1Entities();
            var timeLine = db.TimeLines;
            // The stored category is the singular "bicycle" even though the action is bicycles;
            // the redirect value must match it.
            List<TimeLine> data = timeLine.Where(x => x.Category == "bicycle").ToList();
            ViewBag.data = data;
            return RedirectToAction("loadedItems", new { category = "bicycle" });
        }

        //GET: bikes

        public ActionResult bikes()
        {
            Database1Entities db = new Database1Entities();
            var timeLine = db.TimeLines;
            List<TimeLine> data = timeLine.Where(x => x.Category == "bikes").ToList();
            ViewBag.data = data;
            return RedirectToAction("loadedItems", new { category = "bikes" });
        }



        //GET: books

        public ActionResult books()
        {
            Database1Entities db = new Database1Entities();
            var timeLine = db.TimeLines;
            List<TimeLine> data = timeLine.Where(x => x.Category == "books").ToList();
            ViewBag.data = data;
            return RedirectToAction("loadedItems", new { category = "books" });
        }

        //GET: fashion

        public ActionResult fashion()
        {
            Database1Entities db = new Database1Entities();
            var timeLine = db.TimeLines;
            List<TimeLine> data = timeLine.Where(x => x.Category == "fashion").ToList();
            ViewBag.data = data;
            return RedirectToAction("loadedItems", new { category = "fashion" });
        }

        //GET: animals

        public ActionResult animals()
        {
            Database1Entities db = new Database1Entities();
            var timeLine = db.TimeLines;
            List<TimeLine> data = timeLine.Where(x => x.Category == "animals").ToList();
            ViewBag.data = data;
            return RedirectToAction("loadedItems", new { category = "animals" });
        }

        //GET: computers

        public ActionResult computers()
        {
            Database1Entities db = new Database1Entities();
            var timeLine = db.TimeLines;
            // Singular "computer" is used here, unlike the action name.
            List<TimeLine> data = timeLine.Where(x => x.Category == "computer").ToList();
            ViewBag.data = data;
            return RedirectToAction("loadedItems", new { category = "computer" });
        }

        //Others

        public ActionResult others()
        {
            Database1Entities db = new Database1Entities();
            var timeLine = db.TimeLines;
            // Capitalised "Other" is used here; with exact matching, "other" would be a different
            // category.
            List<TimeLine> data = timeLine.Where(x => x.Category == "Other").ToList();
            ViewBag.data = data;
            return RedirectToAction("loadedItems", new { category = "Other" });
        }

        //Search Action goes here

        [HttpPost]
        public ActionResult searchResult()
        {
            // Request[...] reads each value from the posted form or query; the redirect turns them
            // into query parameters that bind to loadedItems1's arguments.
            return RedirectToAction("loadedItems1", new { ItemName = Request["ItemName"], city = Request["city"] });
        }

        //js function to get value
        public JsonResult loadedItems1(string ItemName,string city)
        {
            List<TimeLine> myList = itemImp.loadedItems1(ItemName,city);
            // AllowGet is required because the call arrives as a GET after the redirect; without
            // it MVC refuses to return JSON for a GET request.
            return Json(myList,JsonRequestBehavior.AllowGet);
        }

    }

   
}
