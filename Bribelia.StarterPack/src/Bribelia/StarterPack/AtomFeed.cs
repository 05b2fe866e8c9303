/*
 * Turns an Atom feed into plain objects holding a list of entries, each with its links. The URL
 * overload downloads and parses the document, then hands it to the document overload. That
 * overload finds each entry and has the entry and link loaders build one object per node. The feed
 * and entry loaders share one namespace manager that binds the prefix ns to the Atom namespace, so
 * queries match only Atom elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;

namespace Bribelia.StarterPack
{
    public class AtomFeedLink
    {
        public string Rel { get; set; }

        public Uri Url { get; set; }

        /// <summary>
        /// A missing rel becomes an empty string and a missing href becomes about:blank. An href
        /// that is not an absolute URI makes the Uri constructor throw, and that exception ends the
        /// whole feed load.
        /// </summary>
        internal static AtomFeedLink Load(XmlNode linkNode)
        {
            AtomFeedLink link = new AtomFeedLink();
            var attr = linkNode.Attributes["rel"];
            link.Rel = attr == null ? "" : attr.Value;
            attr = linkNode.Attributes["href"];
            link.Url = attr == null ? new Uri("about:blank") : new Uri(attr.Value);
            return link;
        }
    }

    public class AtomFeedEntry
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Updated { get; set; }

        public string Content { get; set; }

        public List<AtomFeedLink> Links { get; private set; }

        public AtomFeedEntry()
        {
            Links = new List<AtomFeedLink>();
        }

        /// <summary>
        /// Only the first id, title, updated and content child is read, each as its text without
        /// markup. A missing one becomes an empty string, and every link child is kept in document
        /// order.
        /// </summary>
        internal static AtomFeedEntry Load(XmlNode entryNode, XmlNamespaceManager nsmgr)
        {
            var entry = new AtomFeedEntry();
            XmlNode idNode = entryNode.SelectSingleNode("ns:id", nsmgr);
            entry.Id = idNode == null ? "" : idNode.InnerText;
            XmlNode titleNode = entryNode.SelectSingleNode("ns:title", nsmgr);
            entry.Title = titleNode == null ? "" : titleNode.InnerText;
            var updatedNode = entryNode.SelectSingleNode("ns:updated", nsmgr);
            entry.Updated = updatedNode == null ? "" : updatedNode.InnerText;
            var contentNode = entryNode.SelectSingleNode("ns:content", nsmgr);
            entry.Content = contentNode == null ? "" : contentNode.InnerText;
            foreach(XmlNode linkNode in entryNode.SelectNodes("ns:link", nsmgr)) {
                entry.Links.Add(AtomFeedLink.Load(linkNode));
            }
            return entry;
        }
    }

    public class AtomFeed
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Updated { get; set; }

        public List<AtomFeedEntry> Entries { get; set; }

        public AtomFeed()
        {
            Entries = new List<AtomFeedEntry>();
        }

        public static AtomFeed Load(Uri url)
        {
            using(WebClient wc = new WebClient()) {
                // The whole response is downloaded as bytes before parsing, so the XML declaration
                // picks the encoding; network and XML errors propagate to the caller.
                using(Stream reader = new MemoryStream(wc.DownloadData(url))) {
                    XmlDocument xdoc = new XmlDocument();
                    // With no resolver, external DTDs and entities referenced by the document are
                    // not fetched.
                    xdoc.XmlResolver = null;
                    xdoc.Load(reader);
                    return AtomFeed.Load(xdoc);
                }
            }
        }

        public static AtomFeed Load(XmlDocument xdoc)
        {
            AtomFeed feed = new AtomFeed();
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xdoc.NameTable);
            nsmgr.AddNamespace("ns", "http://www.w3.org/2005/Atom");
            // The path starts at the document node, so it finds only entries directly inside a
            // root Atom feed element, and any other root yields an empty feed.
            foreach(XmlNode entryNode in xdoc.SelectNodes("ns:feed/ns:entry", nsmgr)) {
                feed.Entries.Add(AtomFeedEntry.Load(entryNode, nsmgr));
            }
            return feed;
        }
    }
}
