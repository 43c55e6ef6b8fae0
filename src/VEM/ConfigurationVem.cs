/*
 * Holds the program's settings as plain get/set properties, with no validation and no defaults
 * beyond the field types. XmlCreatorBc saves and restores the account, the identifiers, the
 * download path, the autorun flag and the run dates. The connection string, the database path and
 * the database credentials are not part of that XML.
 */
using System;
using System.Collections.Generic;

namespace VelmeLor.VEM
{
    public class ConfigurationVem
    {
        private string _UserName;
        private string _Password;
        private string _token;
        /// <summary>
        /// PartnerId and AppId are written and parsed in invariant form, so a value such as 2.5
        /// survives a round trip on any machine culture.
        /// </summary>
        private double _PartnerId;
        private double _AppId;
        /// <summary>
        /// This field is null until assigned. CreateXml sets it to an empty list when it is null,
        /// and GetDataFromXml gives it a new list whenever the XML has a Configuracion root.
        /// </summary>
        private List<DateTime> _LastRunList;
        private string _ConnectionString;
        private string _DatabasePath;
        private string _DownloadPath;
        private string _UserBd;
        private string _PassBd;
        private bool _Autorun;

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        public string Password
        {
            get { return _Password;}
            set { _Password = value; }
        }

        public string Token
        {
            get { return _token;}
            set { _token = value; }
        }

        public double PartnerId
        {
            get { return _PartnerId;}
            set { _PartnerId = value;}
        }

        public double AppId
        {
            get { return _AppId; }
            set { _AppId = value; }
        }
        public List<DateTime> LastRunList
        {
            get { return _LastRunList; }
            set { _LastRunList = value; }
        }

        public string ConnectionString
        {
            get { return _ConnectionString; }
            set { _ConnectionString = value; }
        }

        public string DatabasePath
        {
            get { return _DatabasePath; }
            set { _DatabasePath = value; }
        }

        public string DownloadPath
        {
            get { return _DownloadPath; }
            set { _DownloadPath = value; }
        }

        public string UserBd
        {
            get { return _UserBd; }
            set { _UserBd = value; }
        }

        public string PassBd
        {
            get { return _PassBd; }
            set { _PassBd = value; }
        }

        public bool Autorun
        {
            get { return _Autorun; }
            set { _Autorun = value; }
        }
    }
}
