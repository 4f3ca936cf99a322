/*
 * Serves the sign-in and sign-up pages, a name lookup, login, and the creation, display, editing
 * and deletion of a user's ad posts, handing storage to the injected accountImplementation. The
 * verify action fills Session["email"] and Session["userID"] with a string id. The timeline,
 * postAd, saveTimeLineData, saveUpdatedData and deletePost actions read those keys, so a user has
 * to sign in first. Without them, timeline, postAd and saveTimeLineData redirect to signin.
 * Uploaded pictures arrive as the form file "ImageData", are stored as byte arrays and are served
 * back by RetrieveImage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using MvcApplication1.Models;
using System.IO;
using System.Configuration;

namespace MvcApplication1.Controllers
{
    public class accountController : Controller
    {
        /// <summary>
        /// Storage service used by every action except checkName, which opens its own
        /// Database1Entities context.
        /// </summary>
        private accountImplementation acc;

        public accountController(accountImplementation acc)
        {
            this.acc = acc;
        }

        public ActionResult signin()
        {
            // These ViewBag entries are the navigation link targets for the page; here SubmitAd
            // points back to sign-in because posting needs a session.
            @ViewBag.Home = "/";
            @ViewBag.About = "/home/about";
            @ViewBag.Contact = "/home/contact";
            @ViewBag.SignIn = "/account/signin";
            @ViewBag.SignUp = "signup";
            @ViewBag.SubmitAd = "/account/signin";
            @ViewBag.Title = "Sign In Ad's Globe";

            return View();
           
        }

        public ActionResult signup()
        {
            @ViewBag.Home = "/";
            @ViewBag.About = "/home/about";
            @ViewBag.Contact = "/home/contact";
            @ViewBag.SignIn = "signin";
            @ViewBag.SignUp = "";
            @ViewBag.SubmitAd = "postAd";
            @ViewBag.Title = "Sign Up Ad's Globe";
            return View();
        }

        /// <summary>
        /// Returns the stored name when a user has exactly this name, otherwise an empty string.
        /// First throws when nothing matches, so the catch is what yields the empty result for an
        /// unknown name. It also answers GET requests.
        /// </summary>
        public JsonResult checkName(string name)
        {
            
            Database1Entities db = new Database1Entities();
            try
            {
                var user = db.Users.First(x => x.Name == name);
                if(user!=null)
                {
                    return Json(user.Name,JsonRequestBehavior.AllowGet);
                }
                
            }catch(Exception ex)
            {
                return Json("",JsonRequestBehavior.AllowGet);
            }

            return Json("", JsonRequestBehavior.AllowGet);
        }

        public ActionResult timeline()
        {
            ViewBag.Title = "Timeline Ad's Globe";
            if (Session["userID"] == null)
            {
                return RedirectToAction("signin");
            }
            // verify stores the id as a string, so it is parsed back to an int here; a non-numeric
            // value would throw.
            int id = int.Parse((string)Session["userID"]);
            var mail = (string)Session["email"];
            ViewBag.mail = mail;
            List<TimeLine> lst = acc.timeline(mail,id);
            ViewBag.data = lst;
            return View();
        }

        public ActionResult postAd()
        {
            // Both session keys must be present to show the form; their values go into ViewBag for
            // the view.
            string id = (string)Session["userID"];
            var mail = (string)Session["email"];
            if (id != null && mail!=null)
            {
                ViewBag.mail = mail;
                ViewBag.id = id;
                return View();
            }
            
            return RedirectToAction("signin");
        }
       
        [HttpPost]
        public ActionResult insert(User use)
        {
            // Registration only stores the bound user and sends them to sign in; it does not
            // create a session.
            acc.insert(use);
            return RedirectToAction("signin");

        }

        [HttpPost]
        public ActionResult verify(User user)
        {
            string mail = user.Email;
            string pwd = user.Password;
            if(user!=null)
            {
                Boolean b = acc.verify(mail, pwd);
                // The admin branch needs a successful verify, the fixed admin address and the
                // password from the adminPassword app setting. It sets only Session["admin"], not
                // userID, so the user pages still redirect an admin to signin.
                if(b && mail =="admin@classifieds.example" && pwd==ConfigurationManager.AppSettings["adminPassword"])
                {
                    Response.Cookies["email"].Value = mail;
                    Session["admin"] = mail;
                    return Redirect("/admin/dashboard");
                }
                else if(b)
                {
                    Response.Cookies["email"].Value = mail;
                    Response.Cookies["userID"].Value = acc.getId(mail,pwd);
                    // The userID cookie lasts one day, and the session copies the cookie's value,
                    // so the session holds the same string the ownership checks compare against.
                    Response.Cookies["userID"].Expires = DateTime.Now.AddDays(1d);
                    Session["email"] = mail;
                    Session["userID"] = Response.Cookies["userID"].Value;
                    return RedirectToAction("timeline");
                }
                else
                {
                    return RedirectToAction("signin");
                }
       
            }

            return RedirectToAction("signin");
           
        }

        [HttpPost]
        public ActionResult saveTimeLineData()
        {
            var picture = Request.Files["ImageData"];
            
            var data = (string)Session["userID"];
            if (data == null)
            {
                return RedirectToAction("signin");
            }
            // Form field names differ from the properties: details fills Description, address
            // fills StreetAddress and price fills Prices. UserID comes from the session, not from
            // the form.
            TimeLine TimeLine = new TimeLine { UserID = int.Parse(data), Company = Request["company"], Description = Request["details"], Phone = Request["phone"], StreetAddress = Request["address"], City = Request["city"], Prices = Request["price"], Category=Request["category"],Photo = ConvertToBytes(picture) };
            acc.saveTimeLineData(TimeLine);
            return RedirectToAction("timeline");
        }

        /// <summary>
        /// Reads exactly ContentLength bytes from the upload, so an empty upload gives a
        /// zero-length array.
        /// </summary>
        public byte[] ConvertToBytes(HttpPostedFileBase image)
        {
            BinaryReader reader = new BinaryReader(image.InputStream);
            return reader.ReadBytes(image.ContentLength);
        }


        public ActionResult RetrieveImage(int id)
        {
            byte[] cover = GetImageFromDataBase(id);
            if (cover != null)
            {
                // The stored bytes are always labelled image/jpg. A null result from the action is
                // rendered by MVC as an empty response.
                return File(cover, "image/jpg");
            }
            

            return null;
        }


        public byte[] GetImageFromDataBase(Int32 Id)
        {
           return acc.GetImageFromDataBase(Id);
        }

        [HttpPost]
        public ActionResult updatePost(Int32 Id)
        {
            var mail = Request.Cookies["email"].Value;
            // The post returned for this id fills the ViewBag values that pre-populate the edit
            // form.
            TimeLine post = acc.updatePost(Id);

            ViewBag.Description = post.Description;
            ViewBag.Phone = post.Phone;
            ViewBag.Prices = post.Prices;
            ViewBag.Company = post.Company;
            ViewBag.StreetAddress = post.StreetAddress;
            ViewBag.Id = post.Id;
            return View();


        }


        [HttpPost]
        public ActionResult saveUpdatedData(Int32 Id)
        {
            try
            {
              
                

                // A fresh TimeLine gets only the non-empty fields and a non-empty upload. For
                // example, if phone is "" and price is "10", only Prices is set and Phone stays
                // null.
                TimeLine post = new TimeLine();
                if (Request.Files["ImageData"].ContentLength != 0)
                {
                    var picture = Request.Files["ImageData"];
                    post.Photo = ConvertToBytes(picture);
                }
                if (Request["phone"] != "")
                {
                    post.Phone = Request["phone"];
                }
                if (Request["company"] != "")
                {
                    post.Company = Request["company"];
                }
                if (Request["details"] != "")
                {
                    post.Description = Request["details"];
                }
                if (Request["price"] != "")
                {
                    post.Prices = Request["price"];

                }
                if (Request["city"] != "")
                {
                    post.City = Request["city"];

                }
                if (Request["address"] != "")
                {
                    post.StreetAddress = Request["address"];

                }

                // Saves only when the stored post's UserID, as a string, equals the session id;
                // for example, UserID 7 matches "7". Any exception is caught, and the user still
                // goes back to the timeline.
                if (acc.updatePost(Id).UserID.ToString() == (string)Session["userID"])
                {
                    acc.saveUpdatedData(Id, post);
                }

            }
            catch (Exception ex)
            {


            }

               return RedirectToAction("timeline");
        }


        public ActionResult deletePost(Int32 Id)
        {
            // Uses the same ownership test as saveUpdatedData. Without a session, the comparison
            // with null fails, so nothing is deleted.
            if (acc.updatePost(Id).UserID.ToString() == (string)Session["userID"])
            {
                acc.deletePost(Id);
            }
            return RedirectToAction("timeline");
        }
    }
}
