/*
 * Checks single rules without starting a window: how XmlCreatorBc writes and reads Config.txt's
 * XML, which file names map to which upload type, and how a downloaded name is kept inside the
 * download folder. The last two tests reach private static methods of Form1 through reflection, so
 * renaming those methods or making them instance methods breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using VelmeLor.BC;
using VelmeLor.VelmeLorWs;
using VelmeLor.VEM;
using Xunit;

namespace VelmeLor.Tests
{
    /// <summary>The rules the jobs rest on: Config.txt's XML, the file types and the download folder.</summary>
    public class RuleTests
    {
        [Fact]
        public void CreateXmlLeavesOutABlankDownloadPathAndReadingItKeepsTheCurrentOne()
        {
            var xml = XmlCreatorBc.CreateXml(new ConfigurationVem { UserName = "u", Password = "p", Token = "t", PartnerId = 3, DownloadPath = "" });
            // The blank path is left out of the XML entirely rather than written as an empty
            // value.
            Assert.DoesNotContain("DownloadPath", xml);

            var config = new ConfigurationVem { DownloadPath = "/kept" };
            XmlCreatorBc.GetDataFromXml(xml, config);
            // PartnerId reads back as a double, which is why 3d is compared.
            Assert.Equal(("u", "p", "t", 3d, "/kept"), (config.UserName, config.Password, config.Token, config.PartnerId, config.DownloadPath));
        }

        [Fact]
        public void GetDataFromXmlReplacesLastRunList()
        {
            var config = new ConfigurationVem { LastRunList = new List<DateTime> { new DateTime(2020, 1, 1), new DateTime(2021, 1, 1) } };

            // The two earlier dates must be replaced by the one read, not kept with it appended.
            XmlCreatorBc.GetDataFromXml("<Configuracion><Fechas><Fecha>2026-12-14T08:30:00</Fecha></Fechas></Configuracion>", config);

            Assert.Equal(new[] { new DateTime(2026, 12, 14, 8, 30, 0) }, config.LastRunList);
        }

        [Fact]
        public void GetDataFromXmlWithAnotherRootChangesNothing()
        {
            var runs = new List<DateTime> { new DateTime(2020, 1, 1) };
            var config = new ConfigurationVem { UserName = "u", LastRunList = runs };

            // Configuration is not Configuracion, so the reader ignores the whole document,
            // including its attribute.
            XmlCreatorBc.GetDataFromXml("<Configuration UserName=\"x\"><Fechas /></Configuration>", config);

            Assert.Equal("u", config.UserName);
            // Same and Single together show the list was neither swapped for another nor cleared.
            Assert.Same(runs, config.LastRunList);
            Assert.Single(runs);
        }

        [Theory]
        [InlineData("Líneas de Transporte 2.xls", EFileType.TransportLineExcel)]
        [InlineData("Operadores Transportistas.xls", EFileType.OperatorExcel)]
        [InlineData("OE 15.xls", EFileType.BoardingOrder)]
        [InlineData("F-3.xls", EFileType.BillLoad)]
        [InlineData("ce_1.xls", EFileType.DateTransportDeliveryExcel)]
        [InlineData("OE 15 copia.xls", null)]
        [InlineData("notas.xls", null)]
        public void GetTypeByFileNameGivesTheTypeItsNameNames(string fileName, EFileType? type)
        {
            Assert.Equal(type, Private("GetTypeByFileName", fileName));
        }

        [Fact]
        public void GetPathInsideFolderRefusesANameThatLeavesTheFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "descargas");

            Assert.Equal(Path.Combine(folder, "a.csv"), Private("GetPathInsideFolder", folder, "a.csv"));
            // One name climbs out of the folder through a sibling path, and the other is absolute.
            // Reflection wraps the IOException each one throws in a TargetInvocationException,
            // hence the unwrapping.
            foreach (var name in new[] { "../descargas2/a.csv", "/tmp/a.csv" })
                Assert.IsType<IOException>(Assert.Throws<TargetInvocationException>(() => Private("GetPathInsideFolder", folder, name)).InnerException);
        }

        private static object Private(string method, params object[] args) =>
            typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
    }
}
