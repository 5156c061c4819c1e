/*
 * Wraps one in-memory XmlDocument, normally loaded from a file path that is kept for saving. Edit
 * methods find a node by XPath with SelectSingleNode, change it, and most write the whole document
 * straight back to that path. CreateRootXmlDoc and the CreatNewNode overloads change memory only;
 * their work reaches disk through a later XmlSave or any saving edit. Read methods return node
 * text, attribute values, child texts or DataSets built from a node or from the file. The dispose
 * members only set a flag.
 */
using System;
using System.Linq;
using System.Xml;
using System.Data;
using System.IO;
using System.Collections;

namespace RenlaTo
{
    /// <summary>
    /// 类名：XMLUtils.cs
    /// 功能：XML操作辅助类简单赋值
    /// 版本：v1.0.0.0
    /// 日期：2013-6月27日
    /// </summary>
    public class XmlUtils : IDisposable
    {
        /// <summary>
        /// xmlDoc is the document every method works on. xmlNode and xmlElem are written only by
        /// CreateRootXmlDoc, and xmlFilePath is the save target for the auto-saving edits.
        /// </summary>
        private XmlDocument xmlDoc = new XmlDocument();
        private XmlNode xmlNode;
        private XmlElement xmlElem;
        string xmlFilePath = "";
        #region Dispose模式实现

        private bool _alreadyDispose = false; //定义私有变量,判定该对象是否被释放

        //构造函数
        public XmlUtils()
        {
        }
        public XmlUtils(string xmlPath)
        {
            // Clearing the resolver stops external resources such as DTDs from being fetched while
            // the file loads.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(xmlPath);
            xmlFilePath = xmlPath;
        }
        /// <summary>
        /// The finalizer goes through the public Dispose, so a finalized instance also runs the
        /// flag logic.
        /// </summary>
        ~XmlUtils()
        {
            Dispose(); //实现类的析构函数调用Dispose方法
        }
        /// <summary>
        /// 私有Dispose方法,其中_alreadyDispose为true表示已经释放掉了,否则没有释放
        /// </summary>
        /// <param name="isDisposing">释放对象</param>
        protected virtual void Dispose(Boolean isDisposing)
        {
            // Repeated calls return at once; the flag is read only here, so other methods keep
            // working on the document after disposal.
            if (_alreadyDispose) return;//被释放了,则返回
            if (isDisposing)
            {
                //调用一些特定的方法,释放相应的连接等等


            }
            //释放完之后,将已经释放资源标记为已经释放
            _alreadyDispose = true;


        }

        /// <summary>
        /// public的Dispose方法,执行断开资源的连接等等工作,已经继承于Idisposable接口了
        /// </summary>
        public void Dispose()
        {
            // SuppressFinalize stops the finalizer from calling Dispose again later.
            Dispose(true);//其中带参数的Dispose用于判定对象是否已经被释放了
            GC.SuppressFinalize(this);
        }

        #endregion
        #region xml文件编辑操作

        /// <summary>
        /// 对Xml的节点内容修改
        /// </summary>
        /// <param name="nodeXPath">节点路径</param>
        /// <param name="content">节点值</param>
        public void XmlNodeValueEdit(string nodeXPath, string content)
        {
            // If the XPath matches nothing, SelectSingleNode returns null and this line throws
            // NullReferenceException before any save. The save writes to the load path, so it
            // needs the path-taking constructor.
            xmlDoc.SelectSingleNode(nodeXPath).InnerText = content;
            xmlDoc.Save(xmlFilePath);//保存修改文档
        }

        /// <summary>
        /// 对Xml子节点值进行修改
        /// </summary>
        /// <param name="nodeXPath">节点路径</param>
        /// <param name="attributeName">属性名称</param>
        /// <param name="attributeText">属性值</param>
        public void XmlAttributeEdit(string nodeXPath, string attributeName, string attributeText)
        {
            XmlNode xmlnode = xmlDoc.SelectSingleNode(nodeXPath);
            // The cast throws InvalidCastException when the XPath selects something other than an
            // element, such as an attribute or text node.
            XmlElement elem = (XmlElement)xmlnode;
            elem.SetAttribute(attributeName, attributeText);
            xmlDoc.Save(xmlFilePath);//保存修改文档
        }
        /// <summary>
        /// 删除Xml节点的属性
        /// </summary>
        /// <param name="nodeXPath">节点路径</param>
        /// <param name="attributeName">属性名称</param>
        public void XmlNodeAttributeDelete(string nodeXPath, string attributeName)
        {
            XmlNode xmlnode = xmlDoc.SelectSingleNode(nodeXPath);
            XmlElement elem = (XmlElement)xmlnode;
            elem.RemoveAttribute(attributeName);
            xmlDoc.Save(xmlFilePath);//保存修改文档
        }
        /// <summary>
        /// 删除带有xPath节点
        /// </summary>
        /// <param name="nodeXPath"></param>
        public void XmlNodeDelete(string nodeXPath)
        {
            XmlNode xmlnode = xmlDoc.SelectSingleNode(nodeXPath);
            // The matched node is detached from its parent, and the document is saved without it.
            xmlnode.ParentNode.RemoveChild(xmlnode);
            xmlDoc.Save(xmlFilePath);//保存修改文档
        }
        /// <summary>
        /// 在指定节点下创建子节点
        /// </summary>
        /// <param name="curNodeXPath">当前节点的位置</param>
        /// <param name="childNode">子节点名称</param>
        /// <param name="nodeName">新节点名称</param>
        /// <param name="content">新节点内容</param>
        public void XmlNodeInsertWidthChild(string curNodeXPath, string childNode, string nodeName, string content)
        {
            XmlNode rootNode = xmlDoc.SelectSingleNode(curNodeXPath);
            // This builds two levels. For example, "/root", "item", "name", "x" appends
            // <item><name>x</name></item> under root.
            XmlElement subRootNode = xmlDoc.CreateElement(childNode);

            rootNode.AppendChild(subRootNode);

            XmlElement newElem = xmlDoc.CreateElement(nodeName);
            newElem.InnerText = content;
            subRootNode.AppendChild(newElem);

            xmlDoc.Save(xmlFilePath);
        }
        /// <summary>
        /// 在xml文档的某个节点下插入属性和属性值
        /// </summary>
        /// <param name="nodeXPath">节点路径</param>
        /// <param name="attributeName">节点元素的属性名称</param>
        /// <param name="attributeText">属性值</param>
        public void AddNewAttribute(string nodeXPath, string attributeName, string attributeText)
        {
            // The attribute is created and attached empty, then SetAttribute fills in its value.
            XmlAttribute attribute = xmlDoc.CreateAttribute(attributeName);
            XmlNode xmlnode = xmlDoc.SelectSingleNode(nodeXPath);
            xmlnode.Attributes.Append(attribute);
            XmlElement elem = (XmlElement)xmlnode;
            elem.SetAttribute(attributeName, attributeText);
            xmlDoc.Save(xmlFilePath);
        }

        /// <summary>
        /// 往xml文档插入新的节点
        /// </summary>
        /// <param name="curNodeXPath">当前节点路径</param>
        /// <param name="nodeName">节点名称</param>
        /// <param name="attributeName">节点属性名称</param>
        /// <param name="attributeText">节点属性值</param>
        /// <param name="content">节点内容</param>
        public void XmlElementInsert(string curNodeXPath, string nodeName, string attributeName, string attributeText, string content)
        {
            XmlNode xmlnode = xmlDoc.SelectSingleNode(curNodeXPath);
            XmlElement element = xmlDoc.CreateElement(nodeName);
            element.SetAttribute(attributeName, attributeText);
            element.InnerText = content;

            xmlnode.AppendChild(element);
            xmlDoc.Save(xmlFilePath);
        }
        /// <summary>
        /// 往xml文档插入新的节点
        /// </summary>
        /// <param name="curNodeXPath">当前节点路径</param>
        /// <param name="nodeName">节点名称</param>
        /// <param name="content">节点内容</param>
        public void XmlElementInsert(string curNodeXPath, string nodeName, string content)
        {
            XmlNode xmlnode = xmlDoc.SelectSingleNode(curNodeXPath);
            XmlElement element = xmlDoc.CreateElement(nodeName);
            element.InnerText = content;

            xmlnode.AppendChild(element);
            xmlDoc.Save(xmlFilePath);
        }
        /// <summary>
        /// 往根节点下插入新节点
        /// </summary>
        /// <param name="nodeName">节点名称</param>
        public void AddNodeInRoot(string nodeName)
        {
            XmlElement nElem = xmlDoc.CreateElement(nodeName);
            // PrependChild makes the new element the root's first child, not its last.
            xmlDoc.DocumentElement.PrependChild(nElem);
            xmlDoc.Save(xmlFilePath);
        }
        /// <summary>
        /// 在空白的xml文件下插入根节点
        /// </summary>
        /// <param name="root"></param>
        public void CreateRootXmlDoc(string root)
        {
            // The declaration is appended before the root element because it has to be the
            // document's first node. This is meant for an empty document, and nothing is saved.
            xmlNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmlDoc.AppendChild(xmlNode);

            //create a xml element
            xmlElem = xmlDoc.CreateElement("", root, "");
            xmlDoc.AppendChild(xmlElem);
        }
        /// <summary>
        /// 在节点下插入没有值的节点
        /// </summary>
        /// <param name="curNodeXPath"></param>
        /// <param name="nodeName"></param>
        public void CreatNewNode(string curNodeXPath, string nodeName)
        {
            // The CreatNewNode overloads do not save. Their nodes reach disk with XmlSave or with
            // the next auto-saving edit, which writes the whole document.
            XmlNode rootNode = xmlDoc.SelectSingleNode(curNodeXPath);
            XmlElement newElem = xmlDoc.CreateElement(nodeName);
            rootNode.AppendChild(newElem);
        }
        /// <summary>
        /// 创建带有值的新节点
        /// </summary>
        /// <param name="curNodeXPath"></param>
        /// <param name="nodeName"></param>
        /// <param name="content"></param>
        public void CreatNewNode(string curNodeXPath, string nodeName, string content)
        {
            XmlNode rootNode = xmlDoc.SelectSingleNode(curNodeXPath);
            XmlElement newElem = xmlDoc.CreateElement(nodeName);
            newElem.InnerText = content;
            rootNode.AppendChild(newElem);
        }
        /// <summary>
        /// 创建带属性的新节点
        /// </summary>
        /// <param name="curNodeXPath"></param>
        /// <param name="nodeName"></param>
        /// <param name="attributeName"></param>
        /// <param name="attributeText"></param>
        public void CreatNewNode(string curNodeXPath, string nodeName, string attributeName, string attributeText)
        {
            XmlNode rootNode = xmlDoc.SelectSingleNode(curNodeXPath);
            XmlElement newElem = xmlDoc.CreateElement(nodeName);
            newElem.SetAttribute(attributeName, attributeText);
            rootNode.AppendChild(newElem);
        }
        /// <summary>
        /// 创建带属性和值的新节点
        /// </summary>
        /// <param name="curNodeXPath"></param>
        /// <param name="nodeName"></param>
        /// <param name="attributeName"></param>
        /// <param name="attributeText"></param>
        /// <param name="content"></param>
        public void CreatNewNode(string curNodeXPath, string nodeName, string attributeName, string attributeText, string content)
        {
            XmlNode rootNode = xmlDoc.SelectSingleNode(curNodeXPath);
            XmlElement newElem = xmlDoc.CreateElement(nodeName);
            newElem.SetAttribute(attributeName, attributeText);
            newElem.InnerText = content;
            rootNode.AppendChild(newElem);
        }

        /// <summary>
        /// 创建带两个属性的新节点
        /// </summary>
        /// <param name="curNodeXPath"></param>
        /// <param name="nodeName"></param>
        /// <param name="attributeName"></param>
        /// <param name="attributeText"></param>
        /// <param name="attributeName2"></param>
        /// <param name="attributeText2"></param>
        public void CreatNewNode(string curNodeXPath, string nodeName, string attributeName, string attributeText, string attributeName2, string attributeText2)
        {
            XmlNode rootNode = xmlDoc.SelectSingleNode(curNodeXPath);
            XmlElement newElem = xmlDoc.CreateElement(nodeName);
            newElem.SetAttribute(attributeName, attributeText);
            newElem.SetAttribute(attributeName2, attributeText2);
            rootNode.AppendChild(newElem);
        }
        /// <summary>
        /// 创建带两个属性和值的新节点
        /// </summary>
        /// <param name="curNodeXPath"></param>
        /// <param name="nodeName"></param>
        /// <param name="attributeName"></param>
        /// <param name="attributeText"></param>
        /// <param name="attributeName2"></param>
        /// <param name="attributeText2"></param>
        /// <param name="content"></param>
        public void CreatNewNode(string curNodeXPath, string nodeName, string attributeName, string attributeText, string attributeName2, string attributeText2, string content)
        {
            XmlNode rootNode = xmlDoc.SelectSingleNode(curNodeXPath);
            XmlElement newElem = xmlDoc.CreateElement(nodeName);
            newElem.SetAttribute(attributeName, attributeText);
            newElem.SetAttribute(attributeName2, attributeText2);
            newElem.InnerText = content;
            rootNode.AppendChild(newElem);
        }
        /// <summary>
        /// 保存操作后的XML文件
        /// </summary>
        /// <param name="path"></param>
        public void XmlSave(string path)
        {
            // This writes to the given path and leaves xmlFilePath unchanged.
            xmlDoc.Save(path);
        }
        #endregion

        #region//获取XML文件的DataSet  OR  string

        /// <summary>
        /// 对Xml文档进行Dataset转换
        /// </summary>
        /// <returns>Dataset</returns>
        public DataSet GetXmlDataSet()
        {
            // The DataSet is read from the file, not from xmlDoc, so unsaved in-memory changes are
            // missing. Without a load path the DataSet comes back empty.
            DataSet xmlDs = new DataSet();
            if (!string.IsNullOrEmpty(this.xmlFilePath))
            {
                xmlDs.ReadXml(this.xmlFilePath);
            }
            return xmlDs;
        }

        /// <summary>
        /// 读取Xml文档所指定的节点，返回string类型值
        /// </summary>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        public string ReadXmlReturnNode(string nodeName)
        {
            XmlNodeList xmlNodeList = xmlDoc.GetElementsByTagName(nodeName);
            // This searches the whole document and returns only the first match; with no match
            // Item(0) is null and the call throws.
            return xmlNodeList.Item(0).InnerText;
        }

        /// <summary>
        /// 根据Xml的节点获取DataSet
        /// </summary>
        /// <param name="nodeXPath">节点路径</param>
        /// <returns>Dataset</returns>
        public DataSet GetNodeDataSet(string nodeXPath)
        {
            DataSet xmlDs = new DataSet();

            // Only the selected node's subtree is serialized and parsed, so the DataSet reflects
            // that node alone.
            StringReader sr = new StringReader(this.xmlDoc.SelectSingleNode(nodeXPath).OuterXml);
            xmlDs.ReadXml(sr);
            return xmlDs;
        }

        /// <summary>
        /// 根据xml的节点的属性值
        /// </summary>
        /// <param name="nodeXPath">节点xpath</param>
        /// <param name="attributeName">要获取的属性名</param>
        /// <returns>返回属性值</returns>
        public string GetXmlNodeAttribute(string nodeXPath, string attributeName)
        {
            string XmlNodeAttribute = string.Empty;
            try
            {
                XmlNode xmlNode = xmlDoc.SelectSingleNode(nodeXPath);
                XmlAttributeCollection xmlAttribute = xmlNode.Attributes;

                // Attribute names are compared exactly. If the name is absent the result stays an
                // empty string.
                for (int i = 0; i < xmlAttribute.Count; i++)
                {
                    if (xmlAttribute.Item(i).Name == attributeName) XmlNodeAttribute = xmlAttribute.Item(i).Value;
                }

            }
            catch (XmlException ex)
            {
                throw ex;
            }

            return XmlNodeAttribute;
        }

        /// <summary>
        /// 根据XML的节点及其内容返回节点值
        /// </summary>
        /// <param name="nodeXPath">节点路径</param>
        /// <returns>string节点值</returns>
        public string GetXmlNodeValue(string nodeXPath)
        {
            string nodeValue = string.Empty;
            try
            {
                XmlNode xmlnode = xmlDoc.SelectSingleNode(nodeXPath);
                // An XmlException prints its message and returns an empty string. A missing node
                // raises NullReferenceException, which this catch does not handle.
                nodeValue = xmlnode.InnerText;
            }
            catch (XmlException e)
            {
                Console.WriteLine(e.Message);
            }
            return nodeValue;
        }


        /// <summary>
        /// 根据指定节点获取某个节点的值
        /// </summary>
        /// <param name="fatherNodeName">根节点</param>
        /// <param name="attributeName">属性名</param>
        /// <param name="attributeText">属性值</param>
        /// <param name="arrayLength">数组长度</param>
        /// <returns></returns>
        public ArrayList GetSubElementByAttribute(string fatherNodeName, string attributeName, string attributeText, int arrayLength)
        {
            ArrayList valueArray = new ArrayList();


            XmlElement root = this.xmlDoc.DocumentElement;
            // This builds an expression of the form //father[@attr='text'] and uses only the first
            // matching element. For example, "user", "id", "3" gives "//user[@id='3']"; with no
            // match Item(0) is null and the next line throws.
            XmlNodeList xmlNodeList = root.SelectNodes("//" + fatherNodeName + "[@" + attributeName + "='" + attributeText + "']");
            XmlNodeList childNodeList = xmlNodeList.Item(0).ChildNodes;
            // This takes the first arrayLength child nodes, including any text or comment nodes.
            // The result holds min(arrayLength, child count) entries and is empty for zero or
            // negative lengths.
            for (int i = 0; i < arrayLength && i < childNodeList.Count; i++)
            {
                valueArray.Add(childNodeList.Item(i).InnerText);
            }

            return valueArray;
        }

        #endregion
    }
}
