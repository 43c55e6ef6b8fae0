/*
 * Converts a ConfigurationVem to and from an XML string rooted at Configuracion, with the scalar
 * settings as attributes and the run dates as Fecha children of a Fechas element. CreateXml writes
 * the text that GetDataFromXml reads back. Reading overwrites only the properties whose attributes
 * are present, except LastRunList, which is rebuilt whenever the root exists.
 */
using VelmeLor.VEM;
using System;
using System.Xml;
using System.Xml.Linq;

namespace VelmeLor.BC
{
    class XmlCreatorBc
    {
        /// <summary>
        /// UserName, Password and Token must not be null, because building an XAttribute from a
        /// null value throws ArgumentNullException. The doubles and the bool are written in
        /// invariant XML form (a PartnerId of 2.5 becomes "2.5"), which matches the invariant parse
        /// when reading.
        /// </summary>
        public static string CreateXml(ConfigurationVem configVem)
        {

            var xDoc = new XDocument();

            //Root
            var root = new XElement("Configuracion");
            root.Add(new XAttribute("UserName", configVem.UserName));
            root.Add(new XAttribute("Password", configVem.Password));
            root.Add(new XAttribute("Token", configVem.Token));
            root.Add(new XAttribute("PartnerId", configVem.PartnerId));
            root.Add(new XAttribute("AppId", configVem.AppId));
            // A null or empty path is left out rather than written as an empty attribute, so
            // loading that XML keeps whatever DownloadPath the target already holds.
            if (!string.IsNullOrEmpty(configVem.DownloadPath))
                root.Add(new XAttribute("DownloadPath", configVem.DownloadPath));
            root.Add(new XAttribute("Autorun", configVem.Autorun));

            var fechasElement = new XElement("Fechas");

            //Fecha Nodes
            if (configVem.LastRunList == null) configVem.LastRunList = new System.Collections.Generic.List<DateTime>();
            // Because a null list is replaced on the caller's object, LastRunList is never null
            // after this call; each date becomes one Fecha element, in list order.
            foreach (DateTime item in configVem.LastRunList)
            {
                var xNode = new XElement("Fecha", item);
                fechasElement.Add(xNode);
            }

            root.Add(fechasElement);
            xDoc.Add(root);
            return xDoc.ToString();
        }

        public static void GetDataFromXml(string xml, ConfigurationVem configVem)
        {
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(xml);
            var mStream = new System.IO.MemoryStream(byteArray);
            // With DTD processing prohibited and no resolver, input that carries a DOCTYPE is
            // rejected by the reader instead of being expanded.
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            XDocument xDoc;
            using (XmlReader reader = XmlReader.Create(mStream, readerSettings))
            {
                xDoc = XDocument.Load(reader);
            }


            // Without a Configuracion root, nothing on configVem changes.
            XElement root = xDoc.Element("Configuracion");

            if (root != null)
            {
                var user = root.Attribute("UserName");
                if (user != null)
                    configVem.UserName = user.Value;

                var pass = root.Attribute("Password");
                if (pass != null)
                    configVem.Password = pass.Value;

                var token = root.Attribute("Token");
                if (token != null)
                    configVem.Token = token.Value;

                var partnerId = root.Attribute("PartnerId");
                // A non-numeric value throws FormatException after the earlier attributes are
                // already assigned, leaving configVem partly updated.
                if (partnerId != null)
                    configVem.PartnerId = System.Convert.ToDouble(partnerId.Value, System.Globalization.CultureInfo.InvariantCulture);

                var appId = root.Attribute("AppId");
                if (appId != null)
                    configVem.AppId = System.Convert.ToDouble(appId.Value, System.Globalization.CultureInfo.InvariantCulture);

                var downloadPath = root.Attribute("DownloadPath");
                if (downloadPath != null)
                    configVem.DownloadPath = downloadPath.Value;

                var auto = root.Attribute("Autorun");
                if (auto != null)
                    configVem.Autorun = System.Convert.ToBoolean(auto.Value);

                var elementFechas = root.Element("Fechas");
                // The list is replaced even when Fechas is absent, so old dates never survive a
                // load; every child of Fechas is read, whatever its name.
                configVem.LastRunList = new System.Collections.Generic.List<DateTime>();
                if (elementFechas != null)
                {
                    var fechas = elementFechas.Elements();

                    foreach (var item in fechas)
                    {
                        if (item.Value != null)
                            configVem.LastRunList.Add(System.Convert.ToDateTime(item.Value));
                    }
                }

            }


        }
    }
}
