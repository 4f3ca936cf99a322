/*
 * Data access for signed-in users: creating accounts and checking passwords, plus creating,
 * reading, editing and deleting their ads. One context lives in the db field for the life of each
 * instance, so an entity found by one call is the same tracked object that later calls change and
 * save. Passwords pass through Hash on insert and through Matches on sign-in. Call verify before
 * getId, because getId throws InvalidOperationException when no row matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace MvcApplication1.Models
{
    public class accountImplementation
    {
        private Database1Entities db = new Database1Entities();

        public void insert(User user)
        {
            user.Password = Hash(user.Password);
            db.Users.Add(user);
            db.SaveChanges();
        }

        public bool verify(string mail, string pwd)
        {
            // The email filter runs in SQL. AsEnumerable moves the hash comparison into memory
            // because Matches cannot be translated. The result is true if any user with that email
            // has a matching password.
            return db.Users.Where(x => x.Email == mail).AsEnumerable().Any(x => Matches(x.Password, pwd));
        }

        public string getId(string mail, string pwd)
        {
            return db.Users.Where(x => x.Email == mail).AsEnumerable().First(x => Matches(x.Password, pwd)).Id.ToString();
        }

        // A password is stored as "salt:hash" (PBKDF2); one stored as it was typed, before hashing came in, is compared as it is.
        public static string Hash(string pwd)
        {
            // Uses a 16-byte random salt and 10000 iterations, and a null password hashes as
            // empty. For example, the output is 24 Base64 characters of salt, a colon, then 44
            // characters for the 32-byte key, 69 characters in all.
            var kdf = new Rfc2898DeriveBytes(pwd ?? "", 16, 10000);
            return Convert.ToBase64String(kdf.Salt) + ":" + Convert.ToBase64String(kdf.GetBytes(32));
        }

        static bool Matches(string stored, string pwd)
        {
            // Any stored value without exactly one colon takes the plain comparison branch.
            string[] parts = (stored ?? "").Split(':');
            if (parts.Length != 2)
                return stored == pwd;
            // Re-derives the key with the stored salt and the same iteration count and length, so
            // equal Base64 strings mean the same password.
            var kdf = new Rfc2898DeriveBytes(pwd ?? "", Convert.FromBase64String(parts[0]), 10000);
            return Convert.ToBase64String(kdf.GetBytes(32)) == parts[1];
        }

        public List<TimeLine> timeline(string mail, int id)
        {
            // The Any subquery empties the list unless user id also has this email, so a
            // mismatched id and email pair sees no ads.
            return db.TimeLines.Where(x => x.UserID == id && db.Users.Any(u => u.Id == id && u.Email == mail)).ToList();
        }

        public void saveTimeLineData(TimeLine post)
        {
            db.TimeLines.Add(post);
            db.SaveChanges();
        }

        public byte[] GetImageFromDataBase(int id)
        {
            TimeLine post = db.TimeLines.Find(id);
            // Null when no ad has this id.
            return post == null ? null : post.Photo;
        }

        public TimeLine updatePost(int id)
        {
            return db.TimeLines.Find(id);
        }

        public void saveUpdatedData(int id, TimeLine post)
        {
            TimeLine old = db.TimeLines.Find(id);
            // Only a null field keeps its stored value; an empty string overwrites it. Category
            // and UserID are never changed here. The id must exist.
            old.Photo = post.Photo ?? old.Photo;
            old.Phone = post.Phone ?? old.Phone;
            old.Company = post.Company ?? old.Company;
            old.Description = post.Description ?? old.Description;
            old.Prices = post.Prices ?? old.Prices;
            old.City = post.City ?? old.City;
            old.StreetAddress = post.StreetAddress ?? old.StreetAddress;
            db.SaveChanges();
        }

        public void deletePost(int id)
        {
            // The id must exist, since Remove is given whatever Find returns.
            db.TimeLines.Remove(db.TimeLines.Find(id));
            db.SaveChanges();
        }
    }
}
