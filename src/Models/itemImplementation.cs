/*
 * Read-only queries for browsing ads, each opening its own context: one matches an exact category,
 * the other free text and a city.
 */
using System.Collections.Generic;
using System.Linq;

namespace MvcApplication1.Models
{
    public class itemImplementation
    {
        public List<TimeLine> loadedItems(string category)
        {
            Database1Entities db = new Database1Entities();
            return db.TimeLines.Where(x => x.Category == category).ToList();
        }

        public List<TimeLine> loadedItems1(string ItemName, string city)
        {
            Database1Entities db = new Database1Entities();
            IQueryable<TimeLine> items = db.TimeLines;
            // Filters stack with AND, and an empty or null argument skips its filter. For example,
            // ItemName "bike" with city "" keeps ads whose Company or Description contains "bike"
            // in any city, and two empty arguments return every ad.
            if (!string.IsNullOrEmpty(ItemName))
                items = items.Where(x => x.Company.Contains(ItemName) || x.Description.Contains(ItemName));
            if (!string.IsNullOrEmpty(city))
                items = items.Where(x => x.City == city);
            return items.ToList();
        }
    }
}
