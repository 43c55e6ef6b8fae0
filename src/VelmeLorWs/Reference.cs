/*
 * Typed SOAP 1.1 client for the agent's remote web service, plus the types that XmlSerializer
 * writes into and reads out of its messages. Each method packs its arguments into an object array
 * in the order the service expects them. It hands that array to the inherited Invoke, which
 * serializes the arguments under the tempuri.org namespace and posts them to Url. Element 0 of the
 * array that comes back is the call's return value.
 */
using System;
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace VelmeLor.VelmeLorWs
{
    /// <summary>
    /// SOAP 1.1 client of the agent's web service. The address comes from the VelmeLorWsUrl
    /// setting in App.config.
    /// </summary>
    [WebServiceBinding(Name = "VelmeLorWsSoap", Namespace = "http://tempuri.org/")]
    public class VelmeLorWs : SoapHttpClientProtocol
    {
        public VelmeLorWs()
        {
            // Read only once, in the constructor, so changing the setting later does not redirect
            // a client that already exists.
            Url = ConfigurationManager.AppSettings["VelmeLorWsUrl"];
        }

        [SoapDocumentMethod]
        public LoggedInUserVem GetLoggedUser(string userName, string password, long appId, long partnerId)
        {
            // Invoke puts the return value first, followed by any out parameters, so index 0 is
            // the user.
            return (LoggedInUserVem)Invoke("GetLoggedUser", new object[] { userName, password, appId, partnerId })[0];
        }

        [SoapDocumentMethod]
        public bool IsPartnerAllowedToUseWebService(string token, LoggedInUserVem user)
        {
            return (bool)Invoke("IsPartnerAllowedToUseWebService", new object[] { token, user })[0];
        }

        [SoapDocumentMethod]
        public void WriteAppLog(DateTime date, string message, string stackTrace, LoggedInUserVem user)
        {
            // Void calls ignore Invoke's result. A SOAP fault from the service still surfaces here
            // as an exception.
            Invoke("WriteAppLog", new object[] { date, message, stackTrace, user });
        }

        [SoapDocumentMethod]
        public void UploadFormBuilderFile(byte[] file, string fileName, string extension, EFileType fileType, LoggedInUserVem user)
        {
            // The bytes travel base64-encoded inside a single request, so the whole file is held
            // in memory and sent at once.
            Invoke("UploadFormBuilderFile", new object[] { file, fileName, extension, fileType, user });
        }

        [SoapDocumentMethod]
        public FormBuilderFileManagementVem[] GetCsvFilesToDownload(LoggedInUserVem user)
        {
            // Each entry already carries its file content in StoredObject, so no further call is
            // needed to fetch the bytes.
            return (FormBuilderFileManagementVem[])Invoke("GetCsvFilesToDownload", new object[] { user })[0];
        }

        [SoapDocumentMethod]
        public void UpdateFormBuilderFileManagementStatus(long id, EFormBuilderStatus status, LoggedInUserVem user)
        {
            Invoke("UpdateFormBuilderFileManagementStatus", new object[] { id, status, user });
        }
    }

    /// <summary>
    /// The user the service logged in. It goes back with every call to tell the service who calls.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class LoggedInUserVem
    {
        public string UserName { get; set; }
        public long PartnerId { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class FormBuilderFileManagementVem
    {
        public long Id { get; set; }
        public string FileName { get; set; }
        public StoredFileVem File { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class StoredFileVem
    {
        public byte[] StoredObject { get; set; }
    }

    /// <summary>
    /// XmlSerializer writes enum values by member name, so renaming a member changes what goes over
    /// the wire, while reordering the members does not.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public enum EFileType
    {
        TransportLineExcel,
        OperatorExcel,
        BoardingOrder,
        BillLoad,
        DateTransportDeliveryExcel
    }

    /// <summary>
    /// Downloaded is the only status defined, so UpdateFormBuilderFileManagementStatus can report
    /// nothing else.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public enum EFormBuilderStatus
    {
        Downloaded
    }
}
