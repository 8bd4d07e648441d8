/*
 * Converts objects to and from XML text with XmlSerializer, through extension methods on objects,
 * strings, XNode and XElement. Every path that takes a custom root name goes through one shared,
 * thread-safe cache of serializers keyed by type and root; the other paths build a plain
 * serializer for the type. Serialization omits the XML declaration, indents with four spaces and
 * CRLF, and clears the default namespaces. The string-based deserializers swallow failures and
 * return null or default(T), while the XElement ones let exceptions reach the caller.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace SCADA
{
    static class XmlHelper
    {
        /// <summary>
        /// Shared across threads. Under a race, GetOrAdd may run the factory more than once, but
        /// only one serializer per key is kept.
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, string>, XmlSerializer> _rootSerializers = new ConcurrentDictionary<Tuple<Type, string>, XmlSerializer>();

        /// <summary>A serializer with its own root is built once per type and root, and kept.</summary>
        private static XmlSerializer RootSerializer(Type type, string root)
        {
            // The XmlSerializer constructor that takes an XmlRootAttribute is not cached by .NET
            // and generates a new assembly on every call. Reusing one serializer per type and root
            // stops repeated calls from piling up those assemblies.
            return _rootSerializers.GetOrAdd(Tuple.Create(type, root), k => new XmlSerializer(k.Item1, new XmlRootAttribute(k.Item2)));
        }
        /// <summary>
        /// Uses the runtime type of obj, not T, so a derived object passed as its base type is
        /// serialized with its own members. A null obj throws NullReferenceException.
        /// </summary>
        public static string Serializer<T>(this T obj, string root = null)
        {
            if (obj == null)
                throw new NullReferenceException();
            StringBuilder sb = new StringBuilder();
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // Mapping an empty prefix to an empty namespace stops the xmlns:xsi and xmlns:xsd
            // attributes from being written on the root element.
            namespaces.Add(string.Empty, string.Empty);
            XmlSerializer xz = new XmlSerializer(typeof(T));
            // With no root, the element name comes from the type or its XmlRoot attribute. With a
            // root, the cached serializer renames the outer element.
            if (string.IsNullOrEmpty(root))
            {
                xz = new XmlSerializer(obj.GetType());
            }
            else
            {
                xz = RootSerializer(obj.GetType(), root);
            }
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Encoding = Encoding.UTF8,
                Indent = true,
                IndentChars = "    ",
                NewLineChars = "\r\n"
            }))
            {
                // For a root of Item, the outer element is named Item whatever the class is
                // called. The text is read from the builder once Serialize returns.
                xz.Serialize(writer, obj, namespaces);
                string s = sb.ToString();
                return s;
            }
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="xmlDocument">XMl字符串</param>
        /// <param name="root">可选根节点名称</param>
        /// <param name="type">反序列化类型</param>
        public static object Deserialize(this string xmlDocument, Type type, string root = null)
        {
            // Empty text or a null type returns null before any serializer is built.
            if (string.IsNullOrEmpty(xmlDocument))
                return null;
            if (type == null)
                return null;

            using (StringReader sr = new StringReader(xmlDocument))
            {
                try
                {
                    XmlSerializer xmldes;
                    if (string.IsNullOrEmpty(root))
                    {
                        xmldes = new XmlSerializer(type);
                    }
                    else
                    {
                        xmldes = RootSerializer(type, root);

                    }
                    // Any exception from the serializer, such as malformed XML or an outer element
                    // that does not match the expected root, is caught and turns into a null
                    // result.
                    return xmldes.Deserialize(sr);
                }
                catch (Exception)
                {

                }
                return null;
            }
        }

        /// <summary>
        /// 将XML字符文档反序列化为指定类型对象
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="xmlDocument">XMl字符串</param>
        /// <param name="root">可选根节点名称</param>
        public static T Deserialize<T>(this string xmlDocument, string root = null)
        {
            // A null from the non-generic overload, whether from empty input or a caught failure,
            // becomes default(T). Value types therefore come back as their zero value.
            var obj = Deserialize(xmlDocument, typeof(T), root);
            if (obj == null)
                return default(T);
            return (T)obj;
        }


        #region 序列化
        /// <summary>
        /// 序列化为XML
        /// </summary>
        /// <returns>XML字符串数据</returns>
        public static string Serializer(this object obj)
        {
            // Forwards to the encoding overload with UTF-8.
            return Serializer(obj, Encoding.UTF8);
        }

        /// <summary>
        /// 序列化为XML
        /// </summary>
        /// <param name="encoding">字符编码</param>
        /// <returns>XML字符串数据</returns>
        public static string Serializer(this object obj, Encoding encoding = null)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriter write = XmlWriter.Create(sb, new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Encoding = encoding ?? Encoding.UTF8,
                Indent = true,
                IndentChars = "    ",
                NewLineChars = "\r\n"
            });
            var format = new XmlSerializerNamespaces();
            format.Add(string.Empty, string.Empty); //删除XmlSerializer 代码自动生成的 xmlns:xsd 和 xmlms:xsi 命名空间  
            // Serializes with the runtime type of obj, so a null obj throws at GetType.
            XmlSerializer xz = new XmlSerializer(obj.GetType());
            try
            {
                xz.Serialize(write, obj, format);
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            // The writer is never disposed here, so without Flush the buffered output could be
            // missing from sb.
            write.Flush();
            return sb.ToString();
        }


        /// <summary>
        /// 序列化为XML
        /// </summary>
        /// <param name="encoding">字符编码</param>
        /// <returns>XML字符串数据</returns>
        public static XElement ToXElement(this object obj, Encoding encoding = null)
        {
            encoding = encoding ?? Encoding.UTF8;
            // The object is serialized to text, converted to bytes in the given encoding (UTF-8 by
            // default) and parsed back into an XElement.
            return XElement.Load(new MemoryStream(encoding.GetBytes(obj.Serializer())));
        }
        #endregion
        #region 反序列化
        /// <summary>
        /// XElement解析 got Generic form
        /// </summary>
        public static T NodeToObj<T>(System.Xml.Linq.XNode node, string rootName = null)
        {
            // A null node throws NullReferenceException from ToString. Otherwise errors follow the
            // string Deserialize path and yield default(T).
            return Deserialize<T>(node.ToString(), rootName);
        }

        /// <summary>
        /// XML文档解析
        /// </summary>
        public static T NodeToObj<T>(this string xmlDocument, string rootName = null)
        {
            try
            {
                // Empty input throws here only to be caught below, so it returns default(T) like
                // any other failure.
                if (string.IsNullOrEmpty(xmlDocument))
                {
                    throw new ArgumentNullException("xmlDocument || nodeName", "is null ");
                }
                return Deserialize<T>(xmlDocument, rootName);
            }
            catch (Exception)
            {
            }
            return default(T);
        }

        /// <summary>
        /// XML文件解析
        /// </summary>
        public static T NodeToObjFromFile<T>(this string fileName, string nodeName = null)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    throw new ArgumentNullException("xmlDocument ", "is null ");
                }
                // A missing or empty path gives default(T) through the catch. Otherwise the whole
                // file is read as text and parsed, with nodeName as the optional root.
                if (!File.Exists(fileName))
                {
                    throw new FileNotFoundException("", fileName);
                }
                return NodeToObj<T>(File.ReadAllText(fileName), nodeName);
            }
            catch (Exception)
            {
            }
            return default(T);
        }

        /// <summary>
        /// 将XML字符文档(特定格式)反序列化为指定类型对象
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="xElement">XML元素</param>
        public static T Deserialize<T>(this System.Xml.Linq.XElement xElement)
        {
            // Always builds a plain serializer for T and does not catch, so an element that does
            // not match throws InvalidOperationException to the caller.
            XmlSerializer xz = new XmlSerializer(typeof(T));
            return (T)xz.Deserialize(xElement.CreateReader());
        }

        /// <summary>
        /// XEelement 反序列化
        /// </summary>
        public static object Deserialize(this XElement xElement, Type type, string rootName = null)
        {
            XmlSerializer xz;
            // As in the string overload, a non-empty rootName uses the cached root serializer, but
            // errors are not caught here.
            if (string.IsNullOrEmpty(rootName))
            {
                xz = new XmlSerializer(type);
            }
            else
            {
                xz = RootSerializer(type, rootName);
            }
            return xz.Deserialize(xElement.CreateReader());
        }
        #endregion
    }
}
