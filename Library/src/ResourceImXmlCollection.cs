/*
 * Loads every .rxml file under a folder as a compiled resource and picks entries by the Id and
 * Version in each compiled document. Items are ResourceIMXml objects, and each filter returns a
 * new collection.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Library
{
    public class ResourceImXmlCollection : List<ResourceIMXml>
    {
        public static ResourceImXmlCollection LoadCollection(string path, SearchOption searchOption)
        {
            string[] files = System.IO.Directory.GetFiles(path, "*.rxml", searchOption);
            // Returns null, not an empty collection, when no file matches. Each load also compiles
            // the file's parent chain.
            ResourceImXmlCollection resourceCollection = null;

            foreach (string file in files)
            {
                if (resourceCollection == null) resourceCollection = new ResourceImXmlCollection();
                ResourceIMXml resourceIM = new ResourceIMXml();
                resourceIM.ResourceImFromFile(file);
                resourceCollection.Add(resourceIM);
            }
            return resourceCollection;
        }

        public static ResourceImXmlCollection LoadCollection(string path)
        {
            return LoadCollection(path, SearchOption.AllDirectories);
        }

        public ResourceImXmlCollection Find(ushort id, Version ver)
        {
            // The result is created on the first item, so an empty source collection yields null
            // and a non-empty one yields a collection, possibly empty.
            ResourceImXmlCollection resCollection = null;
            foreach (var item in this)
            {
                if (resCollection == null) resCollection = new ResourceImXmlCollection();
                var xmlVer = item.XmlDocumentCompile.SelectSingleNode("/Resource/Version");
                var xmlId = item.XmlDocumentCompile.SelectSingleNode("/Resource/Id");
                // Version equality counts components, so 1.2 does not match 1.2.0. Version text
                // that Version cannot parse throws, even on items with another Id.
                if (xmlVer != null && xmlId != null && new Version(xmlVer.InnerText) == ver && ParameterInfo.GetValueFromString(xmlId.InnerText) == id)
                    resCollection.Add(item);
            }
            return resCollection;
        }

        public ResourceImXmlCollection Find(ushort id)
        {
            ResourceImXmlCollection resCollection = null;
            foreach (var item in this)
            {
                if (resCollection == null) resCollection = new ResourceImXmlCollection();
                var xmlId = item.XmlDocumentCompile.SelectSingleNode("/Resource/Id");
                if (xmlId != null)
                {
                    int? val = ParameterInfo.GetValueFromString(xmlId.InnerText);
                    if (!val.HasValue) continue;
                    if (val == id) resCollection.Add(item);
                }
            }
            return resCollection;
        }

        public ResourceImXmlCollection FindWithBiggestVersion(ushort id)
        {
            // Starts at 0.0, so with no item for id, Find then looks for version 0.0 exactly.
            // Example: versions 1.2 and 1.10 for the same id pick 1.10, since Version compares
            // numerically.
            Version maxVer = new Version(0, 0);
            foreach (var item in this)
            {
                var xmlVer = item.XmlDocumentCompile.SelectSingleNode("/Resource/Version");
                var xmlId = item.XmlDocumentCompile.SelectSingleNode("/Resource/Id");
                if (xmlVer != null && xmlId != null && new Version(xmlVer.InnerText) > maxVer && ParameterInfo.GetValueFromString(xmlId.InnerText) == id)
                {
                    maxVer = new Version(xmlVer.InnerText);
                }
            }
            return Find(id, maxVer);
        }
    }
}
