/*
 * Loads an XML resource description with the chain of files named by its parent elements and folds
 * each descendant into the topmost ancestor to produce one compiled document. _xmlDocs keeps the
 * chain with the loaded file at index 0 and the last ancestor at the end. CompileXml applies the
 * other documents to that last one through MergeChildNodes and AttributeAnalyze, editing it in
 * place and saving it. After loading, the last entry of _xmlDocs and XmlDocumentCompile are
 * therefore the same merged document, which GetParameter and GetParameters read together with the
 * unmerged descendants. The static helpers do not touch this state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using Butek.ModBus;
using System.Xml.Linq;

namespace Library
{
    public class ResourceIMXml
    {
        /// <summary>
        /// Index 0 is the file passed to ResourceImFromFile, and each next entry is the file its
        /// predecessor names in parent. Entries are only appended, so a second load on one instance
        /// extends the existing chain.
        /// </summary>
        private List<XmlDocument> _xmlDocs = new List<XmlDocument>();

        /// <summary>
        /// Same instance as the last entry of _xmlDocs once CompileXml has run; null before any
        /// load.
        /// </summary>
        private XmlDocument _xmlDocumentCompile;

        public string FileName { get; set; }

        public XmlDocument XmlDocumentCompile
        {
            get
            {
                return _xmlDocumentCompile;
            }
        }

        /// <summary>
        /// Загружает файл ресурса и все родительские файлы
        /// </summary>
        /// <param name="fileName">Путь к файлу ресурса</param>
        public void ResourceImFromFile(string fileName)
        {
            FileName = fileName;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(fileName);
            _xmlDocs.Add(xmlDoc);
            // Only the first parent element of each document is followed.
            XmlNodeList xmlNodeList = _xmlDocs[0].GetElementsByTagName("parent");
            xmlDoc = _xmlDocs[0];

            while (xmlNodeList.Count != 0)
            {
                // The parent name is resolved against the folder of the file loaded last. Example:
                // D\a.rxml naming b.rxml loads D\b.rxml; if that file names c.rxml, D\c.rxml
                // follows.
                var di = Directory.GetParent(fileName);
                // An empty parent element ends the chain. A missing file makes Load throw, leaving
                // the documents read so far in _xmlDocs and skipping compilation.
                if (!String.IsNullOrEmpty(xmlNodeList[0].InnerText))
                {
                    fileName = di.FullName + "\\" + xmlNodeList[0].InnerText;
                    xmlDoc = new XmlDocument();
                    xmlDoc.Load(fileName);
                }
                else break;
                _xmlDocs.Add(xmlDoc);
                xmlNodeList = xmlDoc.GetElementsByTagName("parent");
            }
            _xmlDocumentCompile = CompileXml();
        }


        /// <summary>
        /// Writes a copy of the document to newFilePath with Name, Id, Version, VersionFile,
        /// parent, vd-diag and Parameters moved, in that order, to the front of Resource, with
        /// Groups right after them and the children of Parameters sorted. Nothing is written when
        /// the root is not Resource or the document has no Parameters element.
        /// </summary>
        public static void SortParametersNode(XmlDocument xmlDocument, string newFilePath)
        {
            var xDocument = xmlDocument.ToXDocument();
            var xResource = xDocument.Element("Resource");
            if (xResource == null) return;
            // Elements are rearranged in this copy while their replacements come from the
            // untouched xResource tree.
            XDocument doc = new XDocument(xDocument);
            var xParams = xResource.Element("Parameters");

            if (xParams != null)
            {
                var docResource = doc.Element("Resource");
                XElement previous = null;
                // previous is the last element placed, so each present element lands right after
                // it and absent ones are skipped. Example: without Id and VersionFile the front
                // reads Name, Version, parent.
                previous = CheckAndAddElement(doc.Element("Resource"), docResource.Element("Name"), xResource.Element("Name"), previous);
                previous = CheckAndAddElement(doc.Element("Resource"), docResource.Element("Id"), xResource.Element("Id"), previous);
                previous = CheckAndAddElement(doc.Element("Resource"), docResource.Element("Version"), xResource.Element("Version"), previous);
                previous = CheckAndAddElement(doc.Element("Resource"), docResource.Element("VersionFile"), xResource.Element("VersionFile"), previous);
                previous = CheckAndAddElement(doc.Element("Resource"), docResource.Element("parent"), xResource.Element("parent"), previous);
                previous = CheckAndAddElement(doc.Element("Resource"), docResource.Element("vd-diag"), xResource.Element("vd-diag"), previous);

                if (docResource.Element("Parameters") != null)
                {
                    previous = CheckAndAddElement(doc.Element("Resource"), docResource.Element("Parameters"), xResource.Element("Parameters"), previous);
                    // Parameters is rebuilt from source elements only, so comments and text inside
                    // it are dropped.
                    docResource.Element("Parameters").RemoveNodes();

                    // Names that do not parse as a Parameter come first, ordered by element local
                    // name even when a name attribute exists. Parsed ones follow, ordered by their
                    // Parameter values.
                    var otherElements = (from x in xParams.Elements()
                                         where PredicateParameter(x) == false
                                         orderby GetValue(x)
                                         select x);
                    docResource.Element("Parameters").Add(otherElements);

                    var parameterElements = (from x in xParams.Elements()
                                             where PredicateParameter(x)
                                             orderby GetValue(x)
                                             select x);
                    docResource.Element("Parameters").Add(parameterElements);
                }
                previous = CheckAndAddElement(doc.Element("Resource"), docResource.Element("Groups"), xResource.Element("Groups"), previous);
                doc.Save(newFilePath);
            }
        }

        /// <summary>
        /// True when the name attribute, or the local name when that attribute is absent, parses as
        /// a Parameter.
        /// </summary>
        private static bool PredicateParameter(XElement x)
        {
            Parameter paramObj;

            if (x.Attribute("name") != null)
            {
                paramObj = ParameterParse(x.Attribute("name").Value);
            }
            else
            {
                paramObj = ParameterParse(x.Name.LocalName);
            }
            if (paramObj == null) return false;
            return true;
        }

        private static object GetValue(XElement x)
        {
            object paramObj;

            if (x.Attribute("name") != null)
            {
                paramObj = ParameterParse(x.Attribute("name").Value);
            }
            else
            {
                paramObj = ParameterParse(x.Name.LocalName);
            }
            if (paramObj == null) return x.Name.LocalName;

            return paramObj;
        }

        /// <summary>
        /// Any exception from Parameter.Parse becomes null, so unparsable names and a null result
        /// are treated alike.
        /// </summary>
        private static Parameter ParameterParse(string value)
        {
            Parameter paramObj;
            try
            {
                paramObj = Parameter.Parse(value);
            }
            catch
            {
                paramObj = null;
            }
            return paramObj;
        }

        /// <summary>
        /// When x exists under root, it is removed and xNew is inserted after the element named
        /// like xPrev, or first when xPrev is null. LINQ to XML adds a clone because xNew still has
        /// a parent in the source tree. Returns the next anchor: xNew, or xPrev when x is null.
        /// </summary>
        private static XElement CheckAndAddElement(XElement root, XElement x, XElement xNew, XElement xPrev)
        {
            if (x != null)
            {
                x.Remove();
                if (xPrev != null) root.Element(xPrev.Name).AddAfterSelf(xNew);
                else root.AddFirst(xNew);

                return xNew;
            }

            return xPrev;
        }

        /// <summary>
        /// Компилирует xml для одного тегла
        /// </summary>
        private XmlDocument CompileXml()
        {
            // Also saves the merged document as out.xml in the current working directory.
            return CompileXml("out.xml");
        }

        private XmlDocument CompileXml(string filePath)
        {
            int j = _xmlDocs.Count - 1;
            // j-- tests before decrementing, so the body sees j from Count - 2 down to 0 and
            // nearer descendants are applied last, overriding farther ones. With one document
            // nothing is merged. Example: with three documents, index 1 is applied, then index 0.
            while (j-- != 0)
            {
                XmlNodeList childNodes = _xmlDocs[j].SelectNodes("Resource");
                // A document without a Resource root ends the merge early, and the partly merged
                // document is returned unsaved.
                if (childNodes == null || childNodes.Count == 0) return _xmlDocs[_xmlDocs.Count - 1];
                MergeChildNodes(childNodes[0].ChildNodes, _xmlDocs[_xmlDocs.Count - 1], _xmlDocs[j], "Resource");
            }
            _xmlDocs[_xmlDocs.Count -1].Save(filePath);
            return _xmlDocs[_xmlDocs.Count - 1];
        }

        /// <summary>
        /// Appends copies of sourceNode's children to destNode by reparsing its inner XML in a
        /// detached element owned by destXmlDoc, which lets nodes from another document be
        /// attached. AppendChild moves each node out of temp, which ends the loop.
        /// </summary>
        public static void TransferNode(XmlDocument destXmlDoc, XmlNode destNode, XmlNode sourceNode)
        {
            XmlElement temp = destXmlDoc.CreateElement("Temp");
            temp.InnerXml = sourceNode.InnerXml;
            
            while (temp.HasChildNodes)
            {
                destNode.AppendChild(temp.FirstChild);
            }
        }

        /// <summary>
        /// Applies childNodes, taken from child at XPath path, onto the same path in parent. A
        /// remove attribute deletes the matching parent node, new replaces it and add appends
        /// beside it. Otherwise absent nodes are appended, leaf values are replaced and nodes with
        /// element children are merged recursively, with attributes combined by AttributeAnalyze. A
        /// parent node is matched by name, and also by id when the child node has one.
        /// </summary>
        private void MergeChildNodes(XmlNodeList childNodes, XmlDocument parent, XmlDocument child, string path)
        {
            // Set when a name occurs several times in child. All copies are then appended at once,
            // so later siblings with that name and id are skipped. Each call has its own values,
            // so the skip covers one sibling list.
            string id = null;
            string name = null;

            //перебираем детей

            foreach (XmlNode childNode in childNodes)
            {
                //если флаг игнорировать, ничего не делаем
                if (name != null && ((childNode.Name == name && id != null && childNode.Attributes != null && childNode.Attributes["id"] != null && childNode.Attributes["id"].Value == id)
                    || (childNode.Name == name && id == null && (childNode.Attributes == null || childNode.Attributes["id"] == null)))) continue;

                // Text is not merged on its own; a leaf value is handled by replacing its whole
                // element.
                if (childNode.NodeType == XmlNodeType.Comment || childNode.NodeType == XmlNodeType.Text) continue;

                if (childNode.Attributes != null && childNode.Attributes["remove"] != null)
                {
                    //нужно удалить
                    XmlNodeList node = parent.SelectNodes(path + "/" + childNode.Name);
                    // With several same-named parent nodes, one matches when neither it nor the
                    // child node has an id, or when both share the id. With exactly one, it is
                    // removed without checking.
                    if (node != null && node.Count > 1)
                    {
                        int count = 0;
                        XmlNode nodeRemove = node[0];
                        List<XmlNode> xmls = new List<XmlNode>();
                        foreach (XmlNode nd in node)
                        {
                            if ((childNode.Attributes == null && nd.Attributes == null) ||
                                (childNode.Attributes != null && nd.Attributes != null &&
                                 (!((childNode.Attributes.Count != 0 || nd.Attributes.Count != 0) &&
                                    (nd.Attributes["id"] != null || childNode.Attributes["id"] != null)) ||
                                  (nd.Attributes["id"] != null && childNode.Attributes["id"] != null &&
                                   nd.Attributes["id"].Value == childNode.Attributes["id"].Value))))
                            {
                                count++;
                                xmls.Add(nd);
                                nodeRemove = nd;
                            }
                        }

                        // Several matches are narrowed by equal InnerText, and a node is removed
                        // only if exactly one remains. Example: parent p id=1 and p id=2 with
                        // child p id=2 remove match once, so p id=2 is removed.
                        if (count > 1)
                        {
                            count = 0;
                            foreach (XmlNode nd in xmls)
                            {
                                if (nd.InnerText == childNode.InnerText)
                                {
                                    count++;
                                    nodeRemove = nd;
                                }
                            }
                        }
                        if (count == 1) parent.SelectSingleNode(path).RemoveChild(nodeRemove);
                    }
                    else if (node != null && node.Count == 1) parent.SelectSingleNode(path).RemoveChild(node[0]);
                }
                else if (childNode.Attributes != null && childNode.Attributes["new"] != null)
                {
                    // Matching works as for remove. The match is replaced by a deep copy of the
                    // child node, new attribute included, appended at the end of the element at
                    // path. Without a same-named parent node nothing is added.
                    XmlNodeList nodes = parent.SelectNodes(path + "/" + childNode.Name);
                    if (nodes != null && nodes.Count > 1)
                    {
                        int count = 0;
                        XmlNode nodeRemove = nodes[0];
                        List<XmlNode> xmls = new List<XmlNode>();
                        foreach (XmlNode nd in nodes)
                        {
                            if ((childNode.Attributes == null && nd.Attributes == null) ||
                                (childNode.Attributes != null && nd.Attributes != null &&
                                 (!((childNode.Attributes.Count != 0 || nd.Attributes.Count != 0) &&
                                    (nd.Attributes["id"] != null || childNode.Attributes["id"] != null)) ||
                                  (nd.Attributes["id"] != null && childNode.Attributes["id"] != null &&
                                   nd.Attributes["id"].Value == childNode.Attributes["id"].Value))))
                            {
                                count++;
                                xmls.Add(nd);
                                nodeRemove = nd;
                            }
                        }
                        if (count > 1)
                        {
                            count = 0;
                            foreach (XmlNode nd in xmls)
                            {
                                if (nd.InnerText == childNode.InnerText)
                                {
                                    count++;
                                    nodeRemove = nd;
                                }
                            }
                        }
                        if (count == 1)
                        {
                            parent.SelectSingleNode(path).RemoveChild(nodeRemove);
                            parent.SelectSingleNode(path).AppendChild(parent.ImportNode(childNode, true));
                        }
                    }
                    else if (nodes != null && nodes.Count == 1)
                    {
                        parent.SelectSingleNode(path).RemoveChild(nodes[0]);
                        parent.SelectSingleNode(path).AppendChild(parent.ImportNode(childNode, true));
                    }
                }
                else
                {
                    bool isid = false;
                    XmlNodeList nodesInParentDoc, nodesInChildDoc;
                    if (childNode.Attributes != null && childNode.Attributes["id"] != null)
                    {
                        isid = true;

                        nodesInParentDoc = parent.SelectNodes(path + "/" + childNode.Name + "[@id =\"" + childNode.Attributes["id"].Value + "\"]");
                        nodesInChildDoc = child.SelectNodes(path + "/" + childNode.Name + "[@id =\"" + childNode.Attributes["id"].Value + "\"]");


                    }
                    else
                    {
                        nodesInParentDoc = parent.SelectNodes(path + "/" + childNode.Name);
                        nodesInChildDoc = child.SelectNodes(path + "/" + childNode.Name);
                    }

                    // Repeated nodes in child are all appended, except those marked remove, beside
                    // whatever parent already holds.
                    if (nodesInChildDoc.Count > 1)
                    {
                        //если больше одного такого узла, то добавляем, но запоминаем имя узла, всех его детей с дублированием проходить не будем
                        if (isid) id = childNode.Attributes["id"].Value;
                        name = childNode.Name;
                        foreach (XmlNode nd in nodesInChildDoc)
                        {
                            if (nd.Attributes == null || nd.Attributes["remove"] == null) parent.SelectSingleNode(path).AppendChild(parent.ImportNode(nd, true));
                        }
                    }
                    else if (nodesInParentDoc == null || nodesInParentDoc.Count == 0 || nodesInParentDoc.Count > 1)
                    {
                        //если нет такого узла в базе, добавляем его, вместе с дочерними
                        foreach (XmlNode nd in nodesInChildDoc)
                        {
                            // Parent has none or several such nodes: the child-document nodes are
                            // appended as deep copies and existing ones are left untouched.
                            parent.SelectSingleNode(path).AppendChild(parent.ImportNode(nd, true));
                        }
                    }
                    else if (childNode.Attributes != null && childNode.Attributes["add"] != null)
                    {
                        parent.SelectSingleNode(path).AppendChild(parent.ImportNode(childNode, true));

                    }
                    else
                    {
                        //если есть хоть один дочерний уел добавляем от него себя
                        bool isEquilNode = true;
                        // isEquilNode turns false only for a node whose children are all text or
                        // comments, that is a leaf value such as Version holding 1.1. An empty
                        // element keeps it true and gets only its attributes merged.
                        if (childNode.HasChildNodes)
                        {
                            int d = 0;
                            foreach (XmlNode nd in childNode.ChildNodes)
                            {
                                if (nd.NodeType != XmlNodeType.Text && nd.NodeType != XmlNodeType.Comment) d++;
                            }

                            if (d == 0) isEquilNode = false;

                            // The id predicate stays in the path so the recursion and the
                            // attribute merge below target the same single node in both documents.
                            if (childNode.Attributes == null || childNode.Attributes["id"] == null)
                                MergeChildNodes(childNode.ChildNodes, parent, child, path + "/" + childNode.Name);
                            else
                                MergeChildNodes(childNode.ChildNodes, parent, child, path + "/" + childNode.Name + "[@id =\"" + childNode.Attributes["id"].Value + "\"]");
                        }
                        //обработка атрибутов
                        if (childNode.Attributes == null || childNode.Attributes["id"] == null)
                            AttributeAnalyze(parent, parent.SelectSingleNode(path + "/" + childNode.Name).Attributes, childNode.Attributes);
                        else
                            AttributeAnalyze(parent, parent.SelectSingleNode(path + "/" + childNode.Name + "[@id =\"" + childNode.Attributes["id"].Value + "\"]").Attributes, childNode.Attributes);

                        // Leaf replacement: a single matching parent node is removed and a copy of
                        // the child is appended at the end, so replaced values move after their
                        // siblings. With several matches the copy is added beside them. Example:
                        // parent Version 1.0 with child Version 1.1 leaves Version 1.1 last in
                        // Resource.
                        if (!isEquilNode)
                        {

                            if (childNode.NodeType == XmlNodeType.Element && (childNode.Attributes == null || childNode.Attributes["remove"] == null))
                            {
                                //проверяем есть ли такой же узел, если есть запоминаем
                                XmlNode xml = childNode;
                                XmlNodeList testNodes;
                                if (childNode.Attributes != null && childNode.Attributes["id"] != null)
                                    testNodes = parent.SelectNodes(path + "/" + childNode.Name + "[@id =\"" + childNode.Attributes["id"].Value + "\"]");
                                else
                                    testNodes = parent.SelectNodes(path + "/" + childNode.Name);

                                if (testNodes != null && testNodes.Count >= 1)
                                {
                                    int count = 0;
                                    foreach (XmlNode n in testNodes)
                                    {
                                        if ((childNode.Attributes == null && n.Attributes == null) ||
                                             (childNode.Attributes != null && n.Attributes != null && (
                                                (childNode.Attributes.Count == 0 && n.Attributes.Count == 0) ||
                                                (n.Attributes["id"] == null && childNode.Attributes["id"] == null) || (n.Attributes["id"] != null && childNode.Attributes["id"] != null && n.Attributes["id"].Value == childNode.Attributes["id"].Value)))
                                             )
                                        {
                                            count++;
                                            xml = n;
                                        }
                                    }
                                    if (count == 1)
                                    {
                                        //если есть удаляем и записываем новый
                                        parent.SelectSingleNode(path).RemoveChild(xml);

                                    }
                                }
                                //если нет, просто дабавляем
                                parent.SelectSingleNode(path).AppendChild(parent.ImportNode(childNode, true));
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same-named parent attributes take the child's value, an empty child value deletes the
        /// parent's attribute, and names the parent lacks are created in parentDoc and appended,
        /// empty or not. Example: parent a=1 b=2 with child b="" c=3 gives a=1 c=3.
        /// </summary>
        private void AttributeAnalyze(XmlDocument parentDoc, XmlAttributeCollection parentAttributes, XmlAttributeCollection childAttributes)
        {
            if (childAttributes.Count == 0) return;
            // Removal waits until after both loops. Removing during enumeration would break it,
            // and the second loop must still see these names so it does not re-add them.
            List<XmlAttribute> removeAttributes = new List<XmlAttribute>();

            foreach (XmlAttribute parentAttribute in parentAttributes)
            {
                foreach (XmlAttribute childAttribute in childAttributes)
                {
                    if (parentAttribute.Name == childAttribute.Name) if (string.IsNullOrEmpty(childAttribute.Value)) removeAttributes.Add(parentAttribute); else parentAttribute.Value = childAttribute.Value;
                }
            }

            foreach (XmlAttribute childAttribute in childAttributes)
            {
                bool b = false;
                foreach (XmlAttribute parentAttribute in parentAttributes)
                {
                    if (parentAttribute.Name == childAttribute.Name) { b = true; break; }
                }
                if (!b)
                {
                    XmlAttribute att = parentDoc.CreateAttribute(childAttribute.Name);
                    att.Value = childAttribute.Value;
                    parentAttributes.Append(att);
                }
            }

            foreach (var item in removeAttributes) parentAttributes.Remove(item);
        }

        private string[] GetGroupInclude(string parameter)
        {
            CompileXml();
            return null;
        }

        /// <summary>
        /// Возвращает информацию о параметре
        /// </summary>
        /// <param name="XPath">XPath путь к параметру</param>
        /// <returns>Информация о параметре</returns>
        public ParameterInfo GetParameter(string XPath)
        {
            // Searches from index 0, the loaded file, toward the merged last document. The first
            // document with any node at XPath decides the result, which is null when that node
            // carries remove or when nothing matches.
            int i = 0;
            while (i != _xmlDocs.Count)
            {
                XmlNodeList nodes = _xmlDocs[i].SelectNodes(XPath);
                if (nodes.Count != 0)
                {
                    XmlAttributeCollection a = nodes[0].Attributes;
                    if (a != null && a["remove"] != null) return null;
                    return new ParameterInfo(nodes[0]);
                }
                i++;
            }
            return null;
        }

        /// <summary>
        /// Starts from the first Parameters element of the merged last document and lets each
        /// earlier document, down to index 0, override entries by element name. Comments are
        /// ignored.
        /// </summary>
        public List<ParameterInfo> GetParameters()
        {
            List<XmlNode> ourList = new List<XmlNode>();
            List<XmlNode> retList = new List<XmlNode>();

            foreach (XmlNode node in _xmlDocs[_xmlDocs.Count - 1].GetElementsByTagName("Parameters")[0].ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment) continue;
                ourList.Add(node);
                retList.Add(node);
            }

            //начиная с предпоследнего дока документа перебираем все параметры в группах 
            //сравниваем с параметрами находящихся выше, если не находит добавляем параметр из нижнего в список
            //если находит то сравнивает атрибут remove, если атрибут вверху определен, пропустить
            //если в нижнем его нет, заменяем нижний на верхний
            for (int i = _xmlDocs.Count - 1; i-- != 0;
                ourList.Clear(), ourList.AddRange(retList))
            {
                // ourList is the result before this document. Each same-named entry is dropped
                // from retList and, unless the node carries remove, the node is added, as are
                // unmatched nodes without remove. Example: result A, B and a document holding B
                // and C remove give A and that document's B.
                foreach (XmlNode node in _xmlDocs[i].GetElementsByTagName("Parameters")[0].ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Comment) continue;
                    bool isFind = false;
                    for (int j = 0; j < ourList.Count; j++)
                    {
                        if (node.Name == ourList[j].Name)
                        {
                            isFind = true;
                            if (node.Attributes["remove"] == null) retList.Add(node);
                            retList.Remove(ourList[j]);
                        }
                    }
                    if (!isFind && node.Attributes["remove"] == null) retList.Add(node);
                }
            }

            List<ParameterInfo> parameterInfos = new List<ParameterInfo>();
            foreach (var item in retList)
            {
                parameterInfos.Add(new ParameterInfo(item));
            }
            return parameterInfos;
        }

        /// <summary>
        /// Returns the Name entry of the .resx file in the Resource folder beside pathRes whose
        /// file name is deviceID as four uppercase hex digits, or null. Example: deviceID 26
        /// matches 001A.resx.
        /// </summary>
        public static string GetDeviceName(ushort deviceID, string pathRes)
        {
            ResourceIM resourceIM;
            // An empty pathRes searches the Resource folder at the current drive root. A non-empty
            // one without a backslash makes Substring throw.
            var pref = pathRes.Length == 0 ? "" : pathRes.Substring(0, pathRes.LastIndexOf('\\'));
            string[] files = Directory.GetFiles(pref + "\\Resource\\", "*.resx");
            string respath = null;
            foreach (var file in files)
            {
                respath = Path.GetFileNameWithoutExtension(file);
                if (respath == deviceID.ToString("X4"))
                {
                    resourceIM = new ResourceIM(file);
                    // получение имени устройства
                    respath = (string)resourceIM.GetObject("Name");
                    resourceIM.Close();
                    break;
                }
                // Cleared for each non-matching file so a stale name is never returned.
                respath = null;
            }

            return respath;
        }
    }
}
