/*
 * Merges entries from an external data folder into the application's own stores. ImportContents
 * finds entries whose titleid has no content in ContentManager. It appends copies of them to
 * Content.ContentLocation and saves that file. Only then does it call ImportPass with the pid
 * values of the appended entries and ImportMetadata with the unknown title ids. Each step catches
 * and logs its own exceptions, so a file saved earlier stays in place when a later step fails.
 * Afterwards all media is reloaded and a content update is announced.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

namespace MediaManager
{
    /// <summary>
    /// Copies library entries whose title ids are not yet known to ContentManager from a JALLATRA
    /// data folder into the current content, pass and metadata stores; all work happens in the
    /// constructor.
    /// </summary>
    internal class JALLATRAImporter
    {
        /// <summary>
        /// A missing folder or required file makes the constructor return silently with nothing
        /// imported.
        /// </summary>
        public JALLATRAImporter(string dataPath)
        {
            if (string.IsNullOrEmpty(dataPath)) return;
            if (!Directory.Exists(dataPath)) return;

            string contentPath = Path.Combine(dataPath, "content.xml");
            if (!File.Exists(contentPath)) return;

            string passPath = Path.Combine(dataPath, "pass.xml");
            if (!File.Exists(passPath)) return;

            string metaPath = Path.Combine(dataPath, "metadata");
            if (!Directory.Exists(metaPath)) return;

            ImportContents(contentPath, passPath, metaPath);
        }

        private void ImportContents(string contentPath, string passPath, string metaPath)
        {
            Framework.UTrace.TraceOut.Info("Start to import contents from JALLATRA.");

            if (!File.Exists(contentPath)) return;
            if (!File.Exists(passPath)) return;

            XmlDocument xmlDoc = null;
            Stream stream = null;
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                stream = new FileStream(contentPath, FileMode.Open);
                xmlDoc.Load(stream);
                stream.Close();

                // Expected shape is ContentLib/Content, then entry nodes, then inner nodes whose
                // children include titleid; a missing ContentLib/Content node throws, and the
                // catch below logs it.
                XmlNodeList nodeList = xmlDoc.SelectSingleNode("ContentLib/Content").ChildNodes;
                List<XmlNode> ImportNodes = new List<XmlNode>();
                List<int> passids = new List<int>();
                List<int> titleids = new List<int>();
                int titleid;
                List<Content> existingContents;
                foreach (XmlNode node in nodeList)
                {
                    foreach (XmlNode innode in node.ChildNodes)
                    {
                        // Inner nodes that contain a dl child or have no children are not
                        // examined.
                        if (innode.SelectSingleNode("dl") != null || innode == null || innode.ChildNodes.Count <= 0) continue;

                        foreach (XmlNode xn in innode.ChildNodes)
                        {
                            if (xn.Name == "titleid")
                            {
                                // int.Parse throws on a non-numeric titleid; since nothing is
                                // saved until after this scan, such a value aborts the whole
                                // import with no changes.
                                titleid = int.Parse(xn.InnerText);
                                existingContents = ContentManager.GetContentByTitleId(titleid);
                                if (existingContents == null || existingContents.Count == 0)
                                {
                                    titleids.Add(titleid);
                                    // The outer entry node is queued once, even if several of its
                                    // children carry an unknown titleid.
                                    if (!ImportNodes.Contains(node)) ImportNodes.Add(node);
                                    // Stops at the first unknown titleid of this inner node; other
                                    // inner nodes of the same entry are still scanned and can add
                                    // further title ids.
                                    break;
                                }
                            }
                        }
                    }
                }
                // If every source entry is already known, no file is touched and no reload
                // happens.
                if (ImportNodes == null || ImportNodes.Count == 0)
                {
                    Framework.UTrace.TraceOut.Info("No content need to be imported from JALLATRA.");
                    return;
                }

                xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // Both target files must already exist; if either is missing, the import ends here
                // without writing anything.
                if (!File.Exists(Content.ContentLocation)) return;
                if (!File.Exists(Pass.PassLocation)) return;
                stream = new FileStream(Content.ContentLocation, FileMode.Open);
                xmlDoc.Load(stream);
                stream.Close();

                XmlNode rootNode = xmlDoc.SelectSingleNode("ContentLib/Content");
                foreach (XmlNode node in ImportNodes)
                {
                    // Entries without a video/pid child contribute no pass id; a non-numeric pid
                    // throws before Save, so the appends made in memory are discarded.
                    XmlNode vNode = node.SelectSingleNode("video/pid");
                    if (vNode != null) passids.Add(Int32.Parse(vNode.InnerText));
                    // ImportNode is required because the node belongs to the JALLATRA document;
                    // appending it directly would throw.
                    rootNode.AppendChild(rootNode.OwnerDocument.ImportNode(node, true));
                }
                // Saved before passes and metadata are imported, so a later failure leaves these
                // appended entries in place.
                xmlDoc.Save(Content.ContentLocation);

                ImportPass(passids, passPath);
                ImportMetadata(titleids, metaPath);

                // Reloading after all writes lets ContentManager see the new entries before
                // listeners are notified.
                ContentManager.LoadAllMedia();
                ContentManager.NotifyContentUpdate(EAction.AddOrUpdate);
            }
            catch (Exception e)
            {
                Framework.UTrace.TraceOut.Error("Error import contents: {0}", e);
            }
            finally
            {
                if (stream != null) stream.Close();
                if (xmlDoc != null) xmlDoc = null;
            }
        }

        /// <summary>
        /// Copies each PassLib child whose pid attribute value is in passids into
        /// Pass.PassLocation; for example passids {7} copies only the pass element with pid 7.
        /// </summary>
        private void ImportPass(List<int> passids, string passPath)
        {
            Framework.UTrace.TraceOut.Info("Start to import into pass.xml.");

            if (passids == null || passids.Count == 0) return;

            XmlDocument xmlDoc = null;
            Stream stream = null;
            try
            {
                if (!File.Exists(passPath)) return;

                xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                stream = new FileStream(passPath, FileMode.Open);
                xmlDoc.Load(stream);
                stream.Close();

                XmlNodeList nodeList = xmlDoc.SelectSingleNode("PassLib").ChildNodes;
                List<XmlNode> ImportNodes = new List<XmlNode>();
                int pid;
                foreach (XmlNode node in nodeList)
                {
                    // A child without a pid attribute, or with a non-numeric pid, throws here and
                    // ends the pass import through the catch below with nothing saved.
                    if (node.Attributes["pid"].Value != null)
                    {
                        pid = int.Parse(node.Attributes["pid"].Value);
                        if (passids.Contains(pid))
                        {
                            ImportNodes.Add(node);
                        }
                    }
                }

                if (ImportNodes != null && ImportNodes.Count > 0)
                {
                    xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    // A missing target file ends the method silently, even after matches were
                    // found.
                    if (!File.Exists(Pass.PassLocation)) return;
                    stream = new FileStream(Pass.PassLocation, FileMode.Open);
                    xmlDoc.Load(stream);
                    stream.Close();

                    XmlNode rootNode = xmlDoc.SelectSingleNode("PassLib");
                    // Nodes are appended as they are, without comparing them against passes
                    // already in the current file.
                    foreach (XmlNode node in ImportNodes)
                    {
                        rootNode.AppendChild(rootNode.OwnerDocument.ImportNode(node, true));
                    }
                    xmlDoc.Save(Pass.PassLocation);
                }
            }
            catch (Exception e)
            {
                Framework.UTrace.TraceOut.Error("Error import pass: {0}", e);
            }
            finally
            {
                if (stream != null) stream.Close();
                if (xmlDoc != null) xmlDoc = null;
            }
        }

        /// <summary>
        /// For title id 1234, copies metaPath/1234 to MetadataLocation/1234 and the files of
        /// metaPath/res/1234 into BoxartLocation/1234.
        /// </summary>
        private void ImportMetadata(List<int> titleids, string metaPath)
        {
            Framework.UTrace.TraceOut.Info("Start to import metadata.");

            if (titleids == null || titleids.Count == 0) return;
            if (string.IsNullOrEmpty(metaPath) || !Directory.Exists(metaPath)) return;

            try
            {
                if (!Directory.Exists(Metadata.MetadataLocation)) Utility.CreateDirectory(Metadata.MetadataLocation);
                if (!Directory.Exists(Metadata.BoxartLocation)) Utility.CreateDirectory(Metadata.BoxartLocation);

                string metadataFile;
                string jallatraBoxartDir, boxartDir;
                string tmpFile;
                foreach (int titleid in titleids)
                {
                    metadataFile = Path.Combine(metaPath, titleid.ToString());
                    // Existing metadata files are never overwritten, and a title without a source
                    // file is skipped.
                    if (File.Exists(metadataFile) && !File.Exists(Path.Combine(Metadata.MetadataLocation, titleid.ToString())))
                    {
                        File.Copy(metadataFile, Path.Combine(Metadata.MetadataLocation, titleid.ToString()));
                    }

                    jallatraBoxartDir = Path.Combine(Path.Combine(metaPath, "res"), titleid.ToString());
                    boxartDir = Path.Combine(Metadata.BoxartLocation, titleid.ToString());
                    // Boxart is copied only when the target folder does not yet exist, and only
                    // top-level files, not subfolders.
                    if (Directory.Exists(jallatraBoxartDir) && !Directory.Exists(boxartDir))
                    {
                        Utility.CreateDirectory(boxartDir);
                        foreach (string file in Directory.GetFiles(jallatraBoxartDir))
                        {
                            tmpFile = Path.Combine(jallatraBoxartDir, file);
                            if (File.Exists(tmpFile))
                            {
                                File.Copy(file, Path.Combine(boxartDir, Path.GetFileName(file)));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure on one title, such as a copy error, ends the loop, so later title ids
                // are not processed.
                Framework.UTrace.TraceOut.Error("Error import metadata: {0}", e);
            }
        }
    }
}
