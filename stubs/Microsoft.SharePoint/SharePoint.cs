// Stand-in for SharePoint 2007, the host program that loads the pages: it is not SharePoint, only
// the members that the pages call. It keeps one site per web application, read from site.xml in
// bin/ at the first request and held in memory while the application runs; every request counts
// as the site administrator's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        private static SPContext site;
        private SPWeb web;

        public SPWeb Web
        {
            get
            {
                if (web.Disposed)
                {
                    throw new ObjectDisposedException("SPWeb", "The context web belongs to the host and has been disposed.");
                }
                return web;
            }
        }

        public static SPContext GetContext(HttpContext context)
        {
            lock (typeof(SPContext))
            {
                if (site == null)
                {
                    site = new SPContext();
                    site.web = new SPWeb(XElement.Load(Path.Combine(HttpRuntime.BinDirectory, "site.xml")));
                }
                return site;
            }
        }
    }

    public class SPWeb : IDisposable
    {
        public string Title { get; private set; }
        public SPListCollection Lists { get; private set; }
        public SPContentTypeCollection ContentTypes { get; private set; }
        public SPEventReceiverDefinitionCollection EventReceivers { get; private set; }

        internal SPWeb(XElement data)
        {
            Title = (string)data.Attribute("Title");
            EventReceivers = new SPEventReceiverDefinitionCollection(data);
            Lists = new SPListCollection();
            foreach (XElement list in data.Elements("List"))
            {
                Lists.Add(new SPList(list));
            }
            ContentTypes = new SPContentTypeCollection();
            foreach (XElement ct in data.Elements("ContentType"))
            {
                ContentTypes.Add(new SPContentType(ct));
            }
        }

        // The site stays in memory: there is nothing to save or to release.
        public void Update()
        {
        }

        internal bool Disposed { get; private set; }

        // The context web is the host's, shared by every request: once disposed, it can't be used again.
        public void Dispose()
        {
            Disposed = true;
        }
    }

    public class SPList
    {
        public string Title { get; private set; }
        public bool Hidden { get; private set; }
        public SPEventReceiverDefinitionCollection EventReceivers { get; private set; }

        internal SPList(XElement data)
        {
            Title = (string)data.Attribute("Title");
            Hidden = (bool?)data.Attribute("Hidden") ?? false;
            EventReceivers = new SPEventReceiverDefinitionCollection(data);
        }

        /// <summary>
        /// Does nothing here, unlike SharePoint, where Update writes the list's changes to the
        /// content database.
        /// </summary>
        public void Update()
        {
        }
    }

    public class SPListCollection : List<SPList>
    {
        public SPList this[string title]
        {
            // A title that no list has gives null here; SharePoint's SPListCollection indexer
            // throws an ArgumentException instead.
            get { return Find(l => l.Title == title); }
        }
    }

    public class SPContentType
    {
        public string Name { get; private set; }
        public SPEventReceiverDefinitionCollection EventReceivers { get; private set; }

        internal SPContentType(XElement data)
        {
            Name = (string)data.Attribute("Name");
            EventReceivers = new SPEventReceiverDefinitionCollection(data);
        }

        public void Update()
        {
        }
    }

    public class SPContentTypeCollection : List<SPContentType>
    {
        public SPContentType this[string name]
        {
            get { return Find(ct => ct.Name == name); }
        }
    }

    public class SPEventReceiverDefinition
    {
        private SPEventReceiverDefinitionCollection owner;

        public Guid Id { get; private set; }
        public string Assembly { get; private set; }
        public string Class { get; private set; }
        public SPEventReceiverType Type { get; private set; }
        public int SequenceNumber { get; set; }

        internal SPEventReceiverDefinition(SPEventReceiverDefinitionCollection owner, Guid id, SPEventReceiverType type, string assembly, string className, int sequenceNumber)
        {
            this.owner = owner;
            Id = id;
            Type = type;
            Assembly = assembly;
            Class = className;
            SequenceNumber = sequenceNumber;
        }

        /// <summary>
        /// Does nothing in this stub, so a changed SequenceNumber counts at once; SharePoint keeps
        /// such a change only once Update is called.
        /// </summary>
        public void Update()
        {
        }

        public void Delete()
        {
            owner.Remove(this);
        }
    }

    public class SPEventReceiverDefinitionCollection : List<SPEventReceiverDefinition>
    {
        internal SPEventReceiverDefinitionCollection(XElement parent)
        {
            foreach (XElement r in parent.Elements("Receiver"))
            {
                Add(new SPEventReceiverDefinition(this, (Guid?)r.Attribute("Id") ?? Guid.Empty,
                    (SPEventReceiverType)Enum.Parse(typeof(SPEventReceiverType), (string)r.Attribute("Type")),
                    (string)r.Attribute("Assembly"), (string)r.Attribute("Class"), (int)r.Attribute("SequenceNumber")));
            }
        }

        public SPEventReceiverDefinition this[Guid id]
        {
            get { return Find(d => d.Id == id); }
        }

        public void Add(SPEventReceiverType receiverType, string assembly, string className)
        {
            Add(new SPEventReceiverDefinition(this, Guid.NewGuid(), receiverType, assembly, className, 10000));
        }
    }

    public enum SPEventReceiverType
    {
        SiteDeleted, SiteDeleting, WebDeleted, WebDeleting, WebMoved, WebMoving,
        EmailReceived, FieldAdded, FieldAdding, FieldDeleted, FieldDeleting, FieldUpdated, FieldUpdating,
        ItemAdded, ItemAdding, ItemAttachmentAdded, ItemAttachmentAdding, ItemAttachmentDeleted, ItemAttachmentDeleting,
        ItemCheckedIn, ItemCheckedOut, ItemCheckingIn, ItemCheckingOut, ItemDeleted, ItemDeleting,
        ItemFileMoved, ItemFileMoving, ItemFileConverted, ItemUncheckedOut, ItemUncheckingOut, ItemUpdated, ItemUpdating
    }

    public class SPException : Exception
    {
        public SPException(string message)
            : base(message)
        {
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    [Flags]
    public enum SPRedirectFlags
    {
        CheckUrl = 1,
        Static = 2,
        RelativeToLayoutsPage = 4,
        UseSource = 8
    }

    public static class SPUtility
    {
        public static void Redirect(string url, SPRedirectFlags flags, HttpContext context)
        {
            // The web application's root is the _layouts folder that holds the pages.
            if ((flags & SPRedirectFlags.RelativeToLayoutsPage) != 0)
            {
                url = "~/" + url;
            }
            // Only RelativeToLayoutsPage changes anything here; CheckUrl, Static and UseSource are
            // ignored, while SharePoint acts on them.
            context.Response.Redirect(url);
        }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public class LayoutsPageBase : Page
    {
        protected virtual bool RequireSiteAdministrator
        {
            get { return false; }
        }
    }
}

namespace Microsoft.SharePoint.ApplicationPages
{
    public class WebAdminPageBase : Microsoft.SharePoint.WebControls.LayoutsPageBase
    {
    }
}
