// Stand-in for SharePoint, a host program that can't be had here: the assembly Microsoft.SharePoint
// with just the types and members that FastPMOSite calls. The site's content (its webs, their
// lists, items and field values) is read for each request from the XML file that the
// SHAREPOINT_CONTENT environment variable names; the README says how that file is laid out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        private readonly XElement site;

        private SPContext(XElement site)
        {
            this.site = site;
        }

        public static SPContext Current
        {
            get { return new SPContext(XDocument.Load(Environment.GetEnvironmentVariable("SHAREPOINT_CONTENT")).Root); }
        }

        public SPSite Site
        {
            get { return new SPSite(site); }
        }

        /// <summary>The root web of the site collection.</summary>
        public SPWeb Web
        {
            get { return Site.OpenWeb("/"); }
        }
    }

    public class SPSite
    {
        private readonly XElement site;

        internal SPSite(XElement site)
        {
            this.site = site;
        }

        /// <summary>Opens the web at a server-relative URL, such as "/alpha".</summary>
        public SPWeb OpenWeb(string serverRelativeUrl)
        {
            string url = serverRelativeUrl.Trim('/');
            XElement web = site.Elements("Web").FirstOrDefault(w => string.Equals(((string)w.Attribute("Url")).Trim('/'), url, StringComparison.OrdinalIgnoreCase));
            if (web == null) throw new System.IO.FileNotFoundException("There is no web at /" + url + ".");
            return new SPWeb(web);
        }
    }

    public class SPWeb : IDisposable
    {
        private readonly XElement web;

        internal SPWeb(XElement web)
        {
            this.web = web;
        }

        public Guid ID
        {
            get { return (Guid)web.Attribute("ID"); }
        }

        /// <summary>The last part of the web's URL; empty for the root web.</summary>
        public string Name
        {
            get { return ((string)web.Attribute("Url")).Trim('/').Split('/').Last(); }
        }

        public SPListCollection Lists
        {
            get { return new SPListCollection(web); }
        }

        /// <summary>A web read from the content file holds nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    public class SPListCollection
    {
        private readonly XElement web;

        internal SPListCollection(XElement web)
        {
            this.web = web;
        }

        public SPList this[string title]
        {
            get
            {
                XElement list = web.Elements("List").FirstOrDefault(l => string.Equals((string)l.Attribute("Title"), title, StringComparison.OrdinalIgnoreCase));
                if (list == null) throw new ArgumentException("List '" + title + "' does not exist at site with URL '/" + ((string)web.Attribute("Url")).Trim('/') + "'.");
                return new SPList(list);
            }
        }
    }

    public class SPList
    {
        private readonly XElement list;

        internal SPList(XElement list)
        {
            this.list = list;
        }

        public Guid ID
        {
            get { return (Guid)list.Attribute("ID"); }
        }

        public string Title
        {
            get { return (string)list.Attribute("Title"); }
        }

        public IEnumerable<SPListItem> Items
        {
            get { return list.Elements("Item").Select(i => new SPListItem(i)).ToList(); }
        }
    }

    public class SPListItem
    {
        private readonly XElement item;

        internal SPListItem(XElement item)
        {
            this.item = item;
        }

        public int ID
        {
            get { return (int)item.Attribute("ID"); }
        }

        public string Title
        {
            get { return (string)item.Attribute("Title"); }
        }

        /// <summary>A field's value: a DateTime for a field of Type="DateTime", else its text;
        /// null when the item has no value for the field.</summary>
        public object this[string field]
        {
            get
            {
                XElement value = item.Elements("Field").FirstOrDefault(f => (string)f.Attribute("Name") == field);
                if (value == null) return null;
                if ((string)value.Attribute("Type") == "DateTime") return DateTime.Parse(value.Value, CultureInfo.InvariantCulture);
                return value.Value;
            }
        }
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
    }

    public enum Storage
    {
        None,
        Personal,
        Shared
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WebPartStorageAttribute : Attribute
    {
        public WebPartStorageAttribute(Storage storage)
        {
            Storage = storage;
        }

        public Storage Storage { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FriendlyNameAttribute : Attribute
    {
        public FriendlyNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
