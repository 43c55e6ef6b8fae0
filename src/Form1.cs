/*
 * Runs a Windows Forms agent that repeatedly logs in to a web service, uploads .xls files from a
 * work folder and deletes each one once it has been sent, then downloads pending files into the
 * same folder and marks them downloaded on the server. Settings live in an XML Config.txt beside
 * the executable, read and written through XmlCreatorBc; most methods rebuild its path and read it
 * again instead of caching it. A worker thread runs BeginProcess in a five-minute loop, steered by
 * the volatile _stop and _closeForm flags that the buttons and the closing code set. Progress goes
 * to txtResults, to the _resume buffer (flushed into a daily log file by UploadResume) and to the
 * Windows event log.
 */
#region Using Directives

using VelmeLor.BC;
using VelmeLor.VelmeLorWs;
using VelmeLor.VEM;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

#endregion

namespace VelmeLor
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Text buffer of timestamped entries that many methods append to; UploadResume writes it
        /// to the day's log file and then empties it, so entries between two flushes end up in one
        /// block.
        /// </summary>
        private volatile string _resume = "";
        //variables
        private Form1 _workerObject;
        /// <summary>
        /// Thread running BeginProcess. Start, autorun and BeginProcess's own error path each
        /// replace it with a new thread, so it only refers to the latest one; Exit checks whether
        /// it is still alive.
        /// </summary>
        private Thread _workerThread;
        /// <summary>
        /// Stop request read by the worker loops. BeginProcess clears it at the start of each run,
        /// the Stop buttons toggle it, and the upload and download loops test it before each file.
        /// </summary>
        private volatile bool _stop;
        /// <summary>
        /// Set to true by the Shown handler once a configuration file was found; from then on
        /// CreateOrUpdateFile rejects blank fields through VerifyTxtValues before writing.
        /// </summary>
        private volatile bool _runFirstTime;
        /// <summary>
        /// Set by Exit when the form closes while the worker is alive; the worker's one-second
        /// waits see it and end the loop.
        /// </summary>
        private volatile bool _closeForm;
        /// <summary>
        /// Event log writer set up by InitializeEventLogger; every other method logs through it, so
        /// the constructor must call that method before any of them run.
        /// </summary>
        private EventLog _eventLogger;
        /// <summary>
        /// User returned by the last login; the upload, download and shutdown log calls pass it to
        /// the web service, and Exit only writes its shutdown entry when it is not null.
        /// </summary>
        private LoggedInUserVem _loggedInUserVem;
        /// <summary>
        /// Application id read once from app settings; it is sent with each login and written into
        /// the configuration file.
        /// </summary>
        private readonly long _appId;
        /// <summary>
        /// Held for the form's lifetime, so the named mutex stays open while the program runs.
        /// </summary>
        private readonly Mutex _mutex;

        /// <summary>
        /// Inicialización del formulario
        /// </summary>
        public Form1()
        {
            // The mutex is requested already owned; createdNew tells whether this process made it
            // or another instance holds the same name.
            bool createdNew;
            _mutex = new Mutex(true, "VelmeLorService", out createdNew);

            // Turns off the check that throws when controls are touched from another thread, so
            // worker-thread lines that set control properties without Invoke, such as clearing
            // txtResults or setting lblPercentage, do not throw.
            CheckForIllegalCrossThreadCalls = false;

            // A second instance shows the message and ends the whole process at once; nothing
            // after this runs for it.
            if (!createdNew)
            {
                MessageBox.Show(@"Ya se ha inicializado esta misma aplicación con anterioridad");
                Close();
                Environment.Exit(0);
            }
            
            var appSettings = ConfigurationManager.AppSettings;

            // Convert.ToInt64 turns a missing setting (null) into 0 and throws FormatException for
            // non-numeric text, which would stop the form from being built.
            _appId = Convert.ToInt64(appSettings["ApplicationID"]);
            

            // This first entry stays in the buffer until the Shown handler calls UploadResume.
            _resume += @"
[" + DateTime.Now + @"] Iniciando agente ";

            // Controls must exist before the event logger and the Shown handler are set up, since
            // both go on to use them.
            InitializeComponent();
            InitializeEventLogger();

            // The autorun work is deferred to Shown so the window is visible and has a handle
            // before the Invoke calls in that handler run.
            this.Shown += TicketConnectorForm_Shown;
        }

        /// <summary>
        /// Runs once when the form is first shown. It reads the configuration, fills the fields
        /// and, if the file's autorun flag is set, starts the worker at once; any exception is only
        /// written to the event log.
        /// </summary>
        private void TicketConnectorForm_Shown(object sender, EventArgs e)
        {
            //backend autorun
            try
            {
                _eventLogger.WriteEntry("Agent Turn On",EventLogEntryType.Information);
                // GetConfigVem also sets _workerObject to this form, which the lines below use.
                // When the file is missing it writes one from the text box defaults and returns
                // null, so on a first launch nothing else here runs.
                var ticketConnectorVem = GetConfigVem();
                if (ticketConnectorVem != null)
                {
                    // Called on the UI thread here, so Invoke below runs its delegate directly.
                    _workerObject.txtResults.Text = "";
                    // Reads the same file a second time and copies its non-empty values into the
                    // text boxes, which the worker then uses for login.
                    LoadConfig();
                    // Set only after LoadConfig, so later saves validate the fields now shown.
                    _runFirstTime = true;
                    // Autorun is compared with true, so a null value, if the property allows one,
                    // is treated as not set.
                    if (ticketConnectorVem.Autorun == true)
                    {
                        _eventLogger.WriteEntry("InvoiceDownloaderService has been configured to run automatically", EventLogEntryType.Information);

                        _workerObject.txtResults.Invoke((MethodInvoker)delegate
                        {
                            _workerObject.BtnAutoRun.Text = "No iniciar automáticamente al ejecutar en segundo plano";
                        });

                        //start button
                        BtnStartUpload.Enabled = false;
                        BtnStop.Enabled = true;

                        if (_workerObject == null)
                        {
                            _workerObject = this;
                        }

                        _resume += @"
[" + DateTime.Now + @"] Iniciar Automaticamente";
                        UploadResume();
                        // Same steps as the Start button: Start disabled, Stop enabled, new thread
                        // on BeginProcess, which resets _stop itself.
                        _workerThread = new Thread(_workerObject.BeginProcess);
                        _workerThread.Start();
                    }
                    else
                    {
                        _eventLogger.WriteEntry("VelmeLorService has [NOT] been configured to run automatically", EventLogEntryType.Warning);
                        _resume += @"
[" + DateTime.Now + @"] No iniciar Automaticamente";
                        UploadResume();
                    }
                    
                }
            }
            catch (Exception exception)
            {
                _eventLogger.WriteEntry($"VelmeLorService Exception: {exception.Message}; InnerException: {exception.InnerException}; StackTrace: {exception.StackTrace}", EventLogEntryType.Error);
            }
        }
        private void Form1_Load(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Metodos de click en botones
        /// </summary>
        private void BtnStartUpload_Click(object sender, EventArgs e)
        {
            // Disabling Start first keeps a second click from starting another worker while this
            // one runs; BeginProcess enables it again after its loop ends.
            BtnStartUpload.Enabled = false;
            BtnStop.Enabled = true;


            if (_workerObject == null)
            {
                _workerObject = this;
            }

            // Shows the form when it is hidden, so the progress lines written through Invoke have
            // a visible target.
            if(!_workerObject.Visible)
                _workerObject.Show();

            // Each click creates a new thread; BeginProcess clears _stop at its start, so a stop
            // requested earlier does not end this run.
            _workerThread = new Thread(_workerObject.BeginProcess);
            _workerThread.Start();
        }

        /// <summary>
        /// Toggle used by the worker and by validation failures. When it sets the stop flag it also
        /// disables the Stop button, unlike the click handler below; when the flag is already set
        /// it clears it and only restores the label. Because it toggles, calling it while a stop is
        /// pending cancels that stop.
        /// </summary>
        private void BtnStop_Click()
        {
            if (_stop == false)
            {
                _stop = true;
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.BtnStop.Enabled = false;
                });
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.BtnStop.Text = "No Detener";
                });
            }
            else
            {
                _stop = false;
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.BtnStop.Text = "Detener";
                });
            }
        }
        /// <summary>
        /// Click handler: toggles _stop and the button label without disabling the button, so a
        /// second click cancels a stop that the worker has not yet seen.
        /// </summary>
        private void BtnStop_Click(object sender, EventArgs e)
        {
            if (_stop == false)
            {
                _stop = true;
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.BtnStop.Text = "No Detener";
                });
            }
            else
            {
                _stop = false;
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.BtnStop.Text = "Detener";
                });
            }
        }
        /// <summary>
        /// Only fills the path box; the folder is used by the worker after the configuration is
        /// saved, since GetFilesPath reads it from the file.
        /// </summary>
        private void BtnSelectDirectory_Click(object sender, EventArgs e)
        {
            var folderBrowserDialog = new FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                string folderPath = folderBrowserDialog.SelectedPath;
                Pathtbx.Text = folderPath;
            }
            else
            {
                MessageBox.Show(@"Debe seleccionar un directorio en donde se encuentren los archivos a subir");
            }
        }
        private void BtnSaveConfig_Click(object sender, EventArgs e)
        {
            // The success message appears only when the file was written; with validation on, a
            // blank field shows its own message and returns false.
            if (CreateOrUpdateFile())
                MessageBox.Show(@"Información actualizada de manera exitosa.");
        }
        private void BtnLoadConfig_Click(object sender, EventArgs e)
        {
            LoadConfig();
        }
        private void BtnAutoRun_Click(object sender, EventArgs e)
        {
            var exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            const string PathF = "\\Config.txt";
            string filePath = exePath + PathF;
            filePath = filePath.Substring(6);
            UpdateRunAtStart(filePath);
        }

        /// <summary>
        /// Metodos de Actualizacion 
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Exit ends the process with Environment.Exit on each path, so closing does not return
            // here.
            Exit(e);
        }
        
        
         
        /// <summary>
        ///  Metodo para iniciar el event logger
        /// </summary>
        private void InitializeEventLogger()
        {
            _eventLogger = new EventLog();
            // Registers the event source under the Application log the first time; creating a
            // source generally needs administrative rights.
            if (!EventLog.SourceExists("VelmeLorService"))
            {
                var eventSourceCreationData = new EventSourceCreationData("VelmeLorService", "Application");
                EventLog.CreateEventSource(eventSourceCreationData);
            }
            // Source and Log must match the registration above for WriteEntry to write under this
            // name.
            _eventLogger.Source = "VelmeLorService";
            _eventLogger.Log = "Application";
        }

        /// <summary>
        /// Carga la informacion guardada en el archivo TXT 
        /// </summary>
        private void LoadConfig()
        {
            // Reads the file each call, so a load shows what was last saved, not what the text
            // boxes held.
            var info = GetConfigVem();
            // Null: the missing file has just been written from these same fields.
            if (info == null) return;

            // A partner id of 0 is taken as unset and leaves the box unchanged.
            if (!string.IsNullOrEmpty(info.PartnerId.ToString()) && info.PartnerId != 0) txtPartnerId.Text = info.PartnerId.ToString();

            if (!string.IsNullOrEmpty(info.Password)) txtPassword.Text = info.Password;

            if (!string.IsNullOrEmpty(info.Token)) txtToken.Text = info.Token;

            if (!string.IsNullOrEmpty(info.UserName)) txtUser.Text = info.UserName;

            // A stored path of "0" is treated like an empty one and keeps the current folder box.
            if (!string.IsNullOrEmpty(info.DownloadPath) && info.DownloadPath != "0") Pathtbx.Text = info.DownloadPath;
        }

        /// <summary>
        /// Metodo que obtiene los datos del archivo TXT 
        /// </summary>
        /// <returns></returns>
        private ConfigurationVem GetConfigVem()
        {
            // Same URI-to-path steps as in BtnAutoRun_Click.
            var exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            const string PathF = "\\Config.txt";
            string filePath = exePath + PathF;
            filePath = filePath.Substring(6);

            // Other methods call Invoke through _workerObject, so it is set here in case this runs
            // first.
            if (_workerObject == null)
            {
                _workerObject = this;
            }
            _resume += @"
[" + DateTime.Now + @"] Buscando archivo de configuración: " + filePath;

            // LastRunList is created before parsing so UpdateDate can clear and add to it on the
            // object this returns.
            var ticketConnectorVem = new ConfigurationVem
            {
                LastRunList = new List<DateTime>()
            };
            if (File.Exists(filePath))
            {
                // The text is turned back into UTF-8 bytes and parsed as XML, then serialized
                // again as a string for XmlCreatorBc to fill the object; malformed XML throws from
                // XDocument.Load.
                var fileText = File.ReadAllText(filePath);
                var byteArray = Encoding.UTF8.GetBytes(fileText);
                var stream = new MemoryStream(byteArray);
                var xmlData = XDocument.Load(stream);
                XmlCreatorBc.GetDataFromXml(xmlData.ToString(), ticketConnectorVem);
                _resume += @"
[" + DateTime.Now + @"] Archivo de configuración encontrado y cargado";
            }
            else
            {
                // Writes a new file from the text boxes, validated only after _runFirstTime is
                // set; null tells callers the file did not exist before this call.
                CreateOrUpdateFile();
                ticketConnectorVem = null;
            }

            return ticketConnectorVem;
        }

        /// <summary>
        /// Worker loop. Each pass clears the log box, reads the token, logs in, checks the token,
        /// uploads, downloads, stores the run time and waits five minutes. A login, token or upload
        /// failure ends the loop; a download failure only prints a message. Any uncaught exception
        /// schedules a fresh run in a new thread after six minutes.
        /// </summary>
        private void BeginProcess()
        {
            try
            {
                if (_workerObject == null)
                    _workerObject = this;
                
                // Clears any stop left from an earlier run, so a run started after a stop
                // proceeds.
                _stop = false;
                // One service client is used for every call in this run.
                var webService = new VelmeLor.VelmeLorWs.VelmeLorWs();
                
                // Leaves only through the breaks below or through an exception.
                while (true)
                {
                    if (_stop == true)
                    {
                        break;
                    }

                    // Set directly from the worker thread without Invoke; this only works because
                    // the constructor turned off the cross-thread check.
                    _workerObject.txtResults.Text = null;
                    
                    // The token comes from the saved file, while user, password and partner id
                    // below come from the text boxes, so unsaved edits to the token are not used.
                    var token = GetToken();

                    #region login and token validation
                    try
                    {
                        _workerObject.txtResults.Invoke((MethodInvoker)delegate
                        {
                            _workerObject.txtResults.Text += Environment.NewLine + Environment.NewLine + "[" + DateTime.Now + "] Autenticando usuario";
                        });
                        // A non-numeric partner id makes Convert.ToInt64 throw, which lands in the
                        // connection error branch below along with network errors.
                        _loggedInUserVem = webService.GetLoggedUser(txtUser.Text, txtPassword.Text, _appId, Convert.ToInt64(txtPartnerId.Text));
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(@"Error de conexión " + exception.InnerException);
                        _resume += @"
[" + DateTime.Now + @"] Error de conexión: " + exception;
                        _eventLogger.WriteEntry($"Error de conexión {exception.InnerException}", EventLogEntryType.Error);
                        BtnStop_Click();
                        break;
                    }

                    // A null user means the service rejected the login. MessageBox.Show blocks
                    // this thread until the box is closed, and then the loop ends.
                    if (_loggedInUserVem == null)
                    {
                        MessageBox.Show(@"Error de autenticación de usuario");
                        _resume += @"
[" + DateTime.Now + @"] Error de autenticación de usuario";
                        _eventLogger.WriteEntry("Error de autenticación de usuario", EventLogEntryType.Warning);
                        BtnStop_Click();
                        break;
                    }

                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject.txtResults.Text += Environment.NewLine + Environment.NewLine + "[" + DateTime.Now + "] Autenticando token";
                    });

                    // Checked on every pass, so a token revoked on the server stops the agent at
                    // the next cycle.
                    var isTokenValid = webService.IsPartnerAllowedToUseWebService(token, _loggedInUserVem);
                    
                    if (!isTokenValid)
                    {
                        MessageBox.Show(@"Token inválido, verifica que sea correcto y vuelve a intentarlo");
                        _eventLogger.WriteEntry("Token inválido, verifica que sea correcto y vuelve a intentarlo", EventLogEntryType.Warning);
                        BtnStop_Click();
                        break;
                    }

                    // Only reached after both login and token checks have passed.
                    webService.WriteAppLog(DateTime.Now, "Connector Turn On", "", _loggedInUserVem);
                    #endregion

                    //Upload Section
                    _workerObject.txtResults.Invoke((MethodInvoker) delegate
                    {
                        _workerObject.txtResults.Text += Environment.NewLine + Environment.NewLine + "[" + DateTime.Now + "] Iniciando Carga";
                    });

                    _resume += @"
[" + DateTime.Now + @"] Iniciando Carga
";
                    // False only comes from an exception in the upload step, and then the whole
                    // worker stops without running the download.
                    var success = GetFormBuilderFilesToUpload(webService, _loggedInUserVem);
                    if (!success)
                        break;
                    
                    //Download Section
                    _workerObject.txtResults.Invoke((MethodInvoker) delegate
                    {
                        _workerObject.txtResults.Text += Environment.NewLine + Environment.NewLine + "[" + DateTime.Now + "] Iniciando Descarga";
                    });

                    _resume += @"
[" + DateTime.Now + @"] Iniciando Descarga
";

                    
                    // A failed download does not stop the loop; the next cycle retries after the
                    // wait.
                    var downloadSuccess = GetFormBuilderCsvFilesToDownload(webService, _loggedInUserVem); 
                    if (!downloadSuccess)
                    {
                        _workerObject.txtResults.Invoke((MethodInvoker)delegate {
                            _workerObject.txtResults.Text += Environment.NewLine + Environment.NewLine + "[" + DateTime.Now + "] La descarga tomó demasiado tiempo. Se intentará descargar nuevamente en el siguiente proceso.";
                        });
                    }

                    // Same URI-to-path steps as in BtnAutoRun_Click.
                    var exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
                    const string PathF = "\\Config.txt";
                    var path = exePath + PathF;
                    path = path.Substring(6);
                    var date = DateTime.Now;
                    // Writes the time of this pass into the file as the single last-run entry.
                    UpdateDate(date, path);
                    _resume += @"
[" + DateTime.Now + @"] En espera...";
                    _resume += "\r\n-------------------------";
                    // Flushes this pass's entries to the daily log and empties the buffer.
                    UploadResume();
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now +
                                                         "] Proceso Terminado!";
                    });
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now +
                                                         "] En espera...";
                    });
                    // The next run time is only printed when the wait below will actually happen.
                    if (!_closeForm && !_stop)
                    {
                        _workerObject.txtResults.Invoke((MethodInvoker)delegate
                        {
                            _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] Siguiente ejecución: " + DateTime.Now.AddMinutes(5);
                        });
                    }
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject.txtResults.Text += Environment.NewLine + "-------------------------";
                    });
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject.txtResults.SelectionStart = _workerObject.txtResults.Text.Length;
                    });
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject.txtResults.ScrollToCaret();
                    });

                    // 300 sleeps of one second make the five-minute wait and let a stop or close
                    // be seen within about a second; setting _stop here ends the outer loop at its
                    // next check.
                    for (int i = 0; i < 300; i++)
                    {
                        if (_closeForm == false && _stop == false)
                            Thread.Sleep(1000);
                        else
                        {
                            _stop = true;
                            break;                    
                        }

                    }
                }

                // Reached after any break. Start is re-enabled and Stop disabled, but _stop stays
                // set until the next BeginProcess clears it.
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    BtnStartUpload.Enabled = true;
                });
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    BtnStop.Enabled = false;
                });
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] Terminado!";
                });
                _resume += @"
[" + DateTime.Now + @"] Terminado!";
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now +
                                                     "] Proceso Detenido!";
                });
                _resume += @"
[" + DateTime.Now + @"] Proceso Detenido!";
                _resume += "\r\n--------------------------------------------------";
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.txtResults.SelectionStart = _workerObject.txtResults.Text.Length;
                });
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.txtResults.ScrollToCaret();
                });
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.BtnStop.Text = "Detener";
                });
                // Flushes the stop entries so they reach the log before any process exit below.
                UploadResume();
                // _closeForm is set by Exit when the form closes during a run.
                if (_closeForm)
                {
                    Environment.Exit(0);
                }
            }
            catch (Exception exception)
            {
                // Everything thrown inside the loop and not caught by the inner handlers ends up
                // here.
                _eventLogger.WriteEntry($"VelmeLorService Exception: {exception.Message}; InnerException: {exception.InnerException}; StackTrace: {exception.StackTrace}", EventLogEntryType.Error);
                if (_workerObject == null)
                    _workerObject = this;
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.txtResults.Text += Environment.NewLine + Environment.NewLine + "[" + DateTime.Now + "] Verificando sistema, por favor espere...";
                });

                try
                {
                    // Waits one minute before trying to report the failure, then waits five more
                    // before restarting.
                    Thread.Sleep(new TimeSpan(0, 1, 0));
                    var webService = new VelmeLor.VelmeLorWs.VelmeLorWs();
                    // A new client and login are used for the report, since the failure may have
                    // come from the old ones; if this fails too, only the event log records it.
                    _loggedInUserVem = webService.GetLoggedUser(txtUser.Text, txtPassword.Text, _appId, Convert.ToInt64(txtPartnerId.Text));
                    webService.WriteAppLog(DateTime.Now, $"Exception: {exception.Message} | InnerException: {exception.InnerException}", exception.StackTrace, _loggedInUserVem);      
                }
                catch (Exception)
                {
                    _eventLogger.WriteEntry("VelmeLorService no pudo conectarse para notificar el problema", EventLogEntryType.Error);                    
                }

                _workerObject.txtResults.Invoke((MethodInvoker)delegate {
                    _workerObject.txtResults.Text += Environment.NewLine + Environment.NewLine + "[" + DateTime.Now + "] Hubo un problema al intentar conectarse, reinicio del proceso programado dentro de 5 minutos...";
                });                

                // After the five-minute wait this thread starts a replacement running BeginProcess
                // and then ends; the buttons are left as they were.
                Thread.Sleep(new TimeSpan(0, 5, 0));
                _workerThread = new Thread(_workerObject.BeginProcess);
                _workerThread.Start();
            }

        }

        /// <summary>
        /// Metodo donde se realiza la carga de archivos
        /// </summary>
        /// <param name="webService"></param>
        /// <param name="loggedInUserVem"></param>
        /// <returns></returns>
        public bool GetFormBuilderFilesToUpload(VelmeLor.VelmeLorWs.VelmeLorWs webService, LoggedInUserVem loggedInUserVem)
        {
            try
            {
                // Invoke needs a window handle, so one is created when the form has none yet.
                if (!_workerObject.IsHandleCreated)
                    _workerObject.CreateControl();

                // The work folder is read from the saved file, not from the path box, so it must
                // be saved first.
                var path = GetFilesPath();

                // A missing folder stops the run, logs it on the server and returns false, which
                // ends the worker loop.
                if (string.IsNullOrWhiteSpace(path))
                {
                    MessageBox.Show(@"No se ha seleccionado la carpeta de trabajo");
                    _resume += @"
[" + DateTime.Now + @"] No se ha seleccionado la carpeta de trabajo";
                    _eventLogger.WriteEntry("No se ha seleccionado la carpeta de trabajo", EventLogEntryType.Warning);
                    BtnStop_Click();
                    webService.WriteAppLog(DateTime.Now, "The work folder has not been selected", "", loggedInUserVem);
                    return false;
                }

                var directory = new DirectoryInfo(path);
                // A three-character pattern such as "*.xls" also matches longer extensions like
                // ".xlsx", so those are filtered out again here.
                var formBuilderFiles = directory.GetFiles("*.xls").Where(x => x.Extension != ".xlsx").ToList();
                if (formBuilderFiles.Count == 0) _workerObject.txtResults.Invoke((MethodInvoker) delegate
                {
                    _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] No se encontraron archivos para cargar";
                });

                else
                {
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] Empezando carga de archivos" + formBuilderFiles.Count + " archivos encontrados";
                    });
                    // Returns how many files were uploaded; failed files stay in the folder and
                    // are tried again next cycle.
                    var success = UploadFiles(formBuilderFiles, webService, loggedInUserVem);
                    var message = "Carga terminada, archivos cargados: " + success + " de " + formBuilderFiles.Count;
                    _workerObject.txtResults.Invoke((MethodInvoker) delegate
                    {
                        _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] " + message;
                    });
                    // The bar is set to full even if some files failed, since UploadFiles may
                    // leave it lower.
                    _workerObject.ProgressBar.Invoke((MethodInvoker) delegate {
                        _workerObject.ProgressBar.Value = 100;
                    });

                    _resume += @"
[" + DateTime.Now + @"] " + message;
                    _eventLogger.WriteEntry(message, EventLogEntryType.Information);
                    webService.WriteAppLog(DateTime.Now, message, "", loggedInUserVem);
                }

                // True when the step ran, whatever the per-file results; false is kept for thrown
                // exceptions.
                return true;
            }
            catch (OleDbException exception)
            {
                // Joins message, native code, source and SQL state of each OleDb error into one
                // text, numbered from 1.
                var msg = "";
                for (var i = 0; i <= exception.Errors.Count - 1; i++)
                {
                    msg += "Message " + (i + 1) + ": " + exception.Errors[i].Message + "\n";
                    msg += "Native: " + exception.Errors[i].NativeError + "\n";
                    msg += "Source: " + exception.Errors[i].Source + "\n";
                    msg += "SQL: " + exception.Errors[i].SQLState + "\n";
                }
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    // Replaces the whole log box text rather than appending, so earlier lines of
                    // this pass disappear from the screen.
                    _workerObject.txtResults.Text = Environment.NewLine + "[" + DateTime.Now + "] Status: " + msg;
                });
                _resume += @"
[" + DateTime.Now + @"] Status: " + msg;
                _eventLogger.WriteEntry(" Status: " + msg, EventLogEntryType.Error);
                webService.WriteAppLog(DateTime.Now, exception.Message, msg, loggedInUserVem);
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception also replaces the log box text and returns false, which ends
                // the worker loop.
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.txtResults.Text = Environment.NewLine + "[" + DateTime.Now + "] Status: " + ex.Message + ex.InnerException;
                });
                _resume += @"
[" + DateTime.Now + @"] Status: " + ex.Message + ex.InnerException;
                _eventLogger.WriteEntry(" Status: " + ex.Message + ex.InnerException, EventLogEntryType.Error);
                webService.WriteAppLog(DateTime.Now, "Fail upload files: " + ex.Message, ex.StackTrace, loggedInUserVem);
                return false;
            }
        }

        /// <summary>
        /// Crea un archivo de configuracion con los datos proporcionados en los campos de "Configuración" 
        /// </summary>
        private bool CreateOrUpdateFile()
        {
            // Same URI-to-path steps as in BtnAutoRun_Click.
            var exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            const string PathF = "\\Config.txt";
            var filePath = exePath + PathF;
            filePath = filePath.Substring(6);

            if (_workerObject == null)
            {
                _workerObject = this;
            }

            var ticketConnectorVem = new ConfigurationVem();
            // Before the first successful Shown check, blank fields are written as they are;
            // afterwards a blank field aborts the save with a message.
            if (_runFirstTime)
            {
                var valid = VerifyTxtValues();
                if (!valid)
                    return false;
            }

            ticketConnectorVem.AppId = _appId;
            ticketConnectorVem.PartnerId = Convert.ToDouble(txtPartnerId.Text);
            ticketConnectorVem.Password = txtPassword.Text;
            ticketConnectorVem.Token = txtToken.Text;
            ticketConnectorVem.UserName = txtUser.Text;
            ticketConnectorVem.DownloadPath = Pathtbx.Text;
            var xmlRequest = XmlCreatorBc.CreateXml(ticketConnectorVem);
            // The object is new, so only the six fields set above come from the form; values held
            // only in the old file, such as the autorun flag or last run, are not copied over.
            if (!File.Exists(filePath))
            {
                _workerObject.txtResults.Invoke((MethodInvoker)delegate {
                    _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] " + "Archivo de configuración no encontrado" + Environment.NewLine + "Creando archivo: " + filePath;
                });
                // File.Create makes the empty file and is disposed at once so its handle does not
                // block the writer opened next.
                File.Create(filePath).Dispose();
                using (TextWriter tw = new StreamWriter(filePath))
                {
                    tw.WriteLine(xmlRequest);
                    tw.Close();
                }
            }
            else if (File.Exists(filePath))
            {
                // A StreamWriter opened this way overwrites the existing file rather than
                // appending.
                TextWriter tw = new StreamWriter(filePath);
                tw.WriteLine(xmlRequest);
                tw.Close();
            }
            return true;
        }

        /// <summary>
        /// Checks the fields in order partner id, password, token, user, path; the first blank one
        /// shows its message, toggles the stop flag through BtnStop_Click and makes the method
        /// return false.
        /// </summary>
        private bool VerifyTxtValues()
        {
            if (string.IsNullOrWhiteSpace(txtPartnerId.Text))
            {
                MessageBox.Show(@"Ingresa el Id del socio");
                BtnStop_Click();
                return false;
            }
            if (string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                MessageBox.Show(@"Ingresa la contraseña");
                BtnStop_Click();
                return false;
            }
            if (string.IsNullOrWhiteSpace(txtToken.Text))
            {
                MessageBox.Show(@"Ingresa el Token");
                BtnStop_Click();
                return false;
            }
            if (string.IsNullOrWhiteSpace(txtUser.Text))
            {
                MessageBox.Show(@"Ingresa el nombre de usuario");
                BtnStop_Click();
                return false;
            }
            if (string.IsNullOrWhiteSpace(Pathtbx.Text))
            {
                MessageBox.Show(@"Ingresa la dirección de los archivos");
                BtnStop_Click();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Actualiza el archivo de configuración con la fecha de la última ejecución
        /// </summary>
        /// <param name="date"></param>
        /// <param name="path"></param>
        private void UpdateDate(DateTime date, string path)
        {
            // The file is read again, so values saved from the form since the loop started are
            // kept. A missing file has just been written from the text boxes and is read back;
            // with a blank field it was not written, and there is nothing to update.
            var configData = GetConfigVem() ?? (File.Exists(path) ? GetConfigVem() : null);
            if (configData == null) return;

            // The list is cleared first, so the file keeps only the latest run time, not a
            // history.
            configData.LastRunList.Clear();
            configData.LastRunList.Add(date);

            // Fields left blank in the file are filled from the current text boxes before writing;
            // the download path is not filled this way.
            if (configData.AppId == 0)
                configData.AppId = _appId;

            if (configData.PartnerId == 0)
                configData.PartnerId = Convert.ToDouble(txtPartnerId.Text);

            if (string.IsNullOrEmpty(configData.Password))
                configData.Password = txtPassword.Text;

            if (string.IsNullOrEmpty(configData.Token))
                configData.Token = txtToken.Text;

            if (string.IsNullOrEmpty(configData.UserName))
                configData.UserName = txtUser.Text;
            

            var xmlRequest = XmlCreatorBc.CreateXml(configData);
            // Overwrites the file with the updated object, same write steps as CreateOrUpdateFile.
            if (!File.Exists(path))
            {
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] No se encontro archivo: " + path + Environment.NewLine + "Creando archivo";
                });
                File.Create(path).Dispose();
                using (TextWriter tw = new StreamWriter(path))
                {
                    tw.WriteLine(xmlRequest);
                    tw.Close();
                }
            }
            else if (File.Exists(path))
            {
                TextWriter tw = new StreamWriter(path);
                tw.WriteLine(xmlRequest);
                tw.Close();
            }
        }

        /// <summary>
        /// Crea un archivo con el resumen de las ejecuciones
        /// </summary>
        private void UploadResume()
        {
            // A relative path, so the Logs folder is created under the process's current
            // directory; the month name is always in English, such as "March".
            var directory = "Logs\\" + DateTime.Now.Year + "\\" + DateTime.Now.ToString("MMMM", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
            if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
            // The short date uses the current culture, and slashes are replaced so the date can be
            // part of a file name.
            var fileName = directory + "\\Log_" + DateTime.Now.ToShortDateString().Replace("/", "_") + ".txt";
            if (_workerObject == null) _workerObject = this;
            // The first flush of a day creates the file and notes the creation in the buffer
            // before writing it.
            if (!File.Exists(fileName))
            {
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now +
                                                     "] No se encontro archivo: " + fileName + " Creando archivo";
                });
                _resume += "\r\n[" + DateTime.Now + "] Archivo no encontrado... Creando archivo: " + fileName;
                File.Create(fileName).Dispose();
                using (var tw = new StreamWriter(fileName))
                {
                    // The write runs on the UI thread through Invoke, which blocks until it is
                    // done, so the writer is still open when the delegate uses it and is closed
                    // only afterwards.
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        tw.WriteLine(_resume);
                    });
                    tw.Close();
                }
            }
            else if (File.Exists(fileName))
            {
                // Later flushes append, so one file collects every flush of that day.
                var tw = File.AppendText(fileName);
                tw.WriteLine(_resume);
                tw.Close();
            }
            // Emptying the buffer keeps entries from being written twice.
            _resume = "";
        }

        /// <summary>
        /// Obtiene la dirección de la carpeta de trabajo desde el archivo de configuración
        /// </summary>
        /// <returns></returns>
        private string GetFilesPath()
        {
            // Same URI-to-path steps as in BtnAutoRun_Click.
            var exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            const string PathF = "\\Config.txt";
            string filePath = exePath + PathF;
            filePath = filePath.Substring(6);

            if (_workerObject == null)
            {
                _workerObject = this;
            }
            _resume += @"
[" + DateTime.Now + @"] Obteniendo dirección de la carpeta de trabajo en el archivo: " + filePath;

            var ticketConnectorVem = new ConfigurationVem
            {
                LastRunList = new List<DateTime>()
            };
            // The file is read on every call, so a folder saved while the worker runs takes effect
            // from the next call.
            if (File.Exists(filePath))
            {
                var fileText = File.ReadAllText(filePath);
                var byteArray = Encoding.UTF8.GetBytes(fileText);
                var stream = new MemoryStream(byteArray);
                var xmlData = XDocument.Load(stream);
                XmlCreatorBc.GetDataFromXml(xmlData.ToString(), ticketConnectorVem);
            }
            else
            {
                // Writes the file from the text boxes, but the value returned is the DownloadPath
                // of the object built above, not the one just written.
                CreateOrUpdateFile();
            }

            // Callers treat an empty or whitespace result as no folder selected.
            return ticketConnectorVem.DownloadPath;
        }

        /// <summary>
        /// Metodo encargado de importar el archivo Excel a tierra.
        /// </summary>
        /// <param name="formBuilderFiles"></param>
        /// <param name="webService"></param>
        /// <param name="loggedInUserVem"></param>
        /// <returns></returns>
        private long UploadFiles(List<FileInfo> formBuilderFiles, VelmeLor.VelmeLorWs.VelmeLorWs webService, LoggedInUserVem loggedInUserVem)
        {
            // Each file adds this share to the bar; with 4 files it adds 25 per file, and after
            // the second file the label reads "2/4  50%".
            var divide = 100 / (double)formBuilderFiles.Count;
            double value = 0;
            var count = 1;
            var success = 0;
            // Each file is tried on its own; errors are logged and the loop goes on to the next
            // file.
            foreach (var formBuilderFileInfo in formBuilderFiles)
            {
                // The stop flag is checked before each file, so a stop takes effect between files,
                // not during an upload.
                if (_stop == false)
                {
                    try
                    {
                        var fileName = formBuilderFileInfo.Name;
                        _workerObject.txtResults.Invoke((MethodInvoker)delegate {
                            _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] Subiendo archivo: " + fileName;
                        });
                        _resume += @"
[" + DateTime.Now + @"] Subiendo archivo: " + fileName;

                        try
                        {
                            // The extension is sent with the file; after the filter in the caller
                            // it is ".xls".
                            var extension = Path.GetExtension(formBuilderFileInfo.FullName);

                            var xlsFile = File.ReadAllBytes(formBuilderFileInfo.FullName);
                            var type = GetTypeByFileName(formBuilderFileInfo.Name);
                            // A name that GetTypeByFileName does not recognise is skipped without
                            // upload or delete. The continue also skips the progress update below,
                            // so the bar and counter do not advance for that file.
                            if (!type.HasValue)
                            {
                                _workerObject.txtResults.Invoke((MethodInvoker)delegate {
                                    _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] No se encontró tipo de archivo de: " + fileName;
                                });
                                _resume += @"
[" + DateTime.Now + @"] No se encontró tipo de archivo de: " + fileName;
                                continue;
                            }
                            // The file is deleted only after this call returns without throwing;
                            // if the upload throws, it stays for the next cycle.
                            webService.UploadFormBuilderFile(xlsFile, formBuilderFileInfo.Name, extension, type.Value, loggedInUserVem);

                            // A delete failure is logged as a warning but does not undo the
                            // upload, and the file still counts as uploaded.
                            try
                            {
                                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                                {
                                    _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] Borrando archivo";
                                });
                                if (File.Exists(formBuilderFileInfo.FullName))
                                {
                                    File.Delete(formBuilderFileInfo.FullName);
                                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                                    {
                                        _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] Archivo borrado";
                                    });
                                    _resume += @"
[" + DateTime.Now + @"] Archivo borrado";
                                }
                                else
                                {
                                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                                    {
                                        _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] El archivo no se encontró";
                                    });
                                    _resume += @"
[" + DateTime.Now + @"] El archivo no se encontró";
                                }
                            }
                            catch (Exception ex)
                            {
                                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                                {
                                    _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] No se pudo borrar el archivo";
                                });
                                _resume += @"
[" + DateTime.Now + @"] No se pudo borrar el archivo: " + formBuilderFileInfo + "\r\nException: " + ex.Message + "\r\nStackTrace: " + ex.StackTrace;
                                _eventLogger.WriteEntry(
                                    "No se pudo borrar el archivo: " + formBuilderFileInfo + "\r\nException: " + ex.Message + "\r\nStackTrace: " + ex.StackTrace,
                                    EventLogEntryType.Warning);
                                webService.WriteAppLog(DateTime.Now, "File cannot be deleted: " + ex.Message, ex.StackTrace, loggedInUserVem);
                            }
                            // Counts files the service accepted, whether or not the delete
                            // succeeded.
                            success++;
                        }
                        catch (Exception ex)
                        {
                            // Upload or read failures leave the file in place; the event log entry
                            // records the inner exception and stack trace.
                            _workerObject.txtResults.Invoke((MethodInvoker)delegate {
                                _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] No se pudo subir el archivo: " + fileName;
                            });
                            _resume += @"
[" + DateTime.Now + @"] No se pudo subir el archivo: " + formBuilderFileInfo + "\r\nException: " + ex.InnerException + "\r\nStackTrace: " + ex.StackTrace;
                            _eventLogger.WriteEntry(
                                "No se pudo subir el archivo: " + formBuilderFileInfo + "\r\nException: " + ex.InnerException + "\r\nStackTrace: " + ex.StackTrace,
                                EventLogEntryType.Error);
                            webService.WriteAppLog(DateTime.Now, "File cannot be uploaded: " + ex.Message, ex.StackTrace, loggedInUserVem);
                        }


                        // Progress advances for uploaded and failed files alike. The label is set
                        // directly from this thread, relying on the turned-off cross-thread check.
                        if (ProgressBar != null)
                        {
                            value += divide;

                            // (int) truncates, and PadLeft gives at least two digits: with 3 files
                            // the first step shows "33%", and with 200 files the first shows
                            // "00%".
                            lblPercentage.Text = count + @"/" + formBuilderFiles.Count + @"  " + ((int)value).ToString().PadLeft(2, '0') + @"%";
                            count++;

                            _workerObject.txtResults.Invoke((MethodInvoker)delegate {
                                _workerObject.ProgressBar.Value = (int)value;
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches errors from the UI updates and logging above, so one file's
                        // failure does not end the loop.
                        _workerObject.txtResults.Invoke((MethodInvoker)delegate
                        {
                            _workerObject.txtResults.Text += ex;
                        });
                        _resume += @"
[" + DateTime.Now + @"] " + ex;
                        _eventLogger.WriteEntry("Error en carga: " + ex, EventLogEntryType.Error);
                        webService.WriteAppLog(DateTime.Now, "Load error: " + ex.Message, ex.StackTrace, loggedInUserVem);
                    }

                    // Moves the caret to the end and scrolls so the latest line stays in view.
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject.txtResults.SelectionStart = _workerObject.txtResults.Text.Length;
                    });
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject.txtResults.ScrollToCaret();
                    });
                }
                else
                {
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        BtnStop.Enabled = false;
                    });
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject._stop = true;
                    });
                    // Remaining files are left untouched. Start is enabled again by BeginProcess once
                    // its loop has ended, so no second worker starts while this one runs.
                    break;
                }
            }
            return success;
        }

        /// <summary>
        /// Obtiene los archivos que se descargaran a tierra
        /// </summary>
        /// <param name="webService"></param>
        /// <param name="loggedInUserVem"></param>
        /// <returns></returns>
        private bool GetFormBuilderCsvFilesToDownload(VelmeLor.VelmeLorWs.VelmeLorWs webService, LoggedInUserVem loggedInUserVem)
        {
            try
            {
                // Invoke needs a window handle, so one is created if the form has none yet.
                if (!_workerObject.IsHandleCreated)
                    _workerObject.CreateControl();

                // Asks the server for the files waiting for this user.
                var formBuilderCsvFiles = webService.GetCsvFilesToDownload(loggedInUserVem);

                // An empty list is reported and still counts as success.
                if (formBuilderCsvFiles.Length == 0)
                { 
                    _workerObject.txtResults.Invoke((MethodInvoker) delegate
                    {
                        _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] No se encontraron archivos para descargar";
                    });
                    _resume += @"
[" + DateTime.Now + @"] No se encontraron archivos para descargar";
                }
                else
                {
                    _workerObject.txtResults.Invoke((MethodInvoker) delegate
                    {
                        _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] Empezando descarga de archivos, " + formBuilderCsvFiles.Length + " archivos encontrados";
                    });
                    // Returns how many files were saved and marked; the rest are reported as
                    // failed in the log.
                    var success = DownloadCsvFiles(formBuilderCsvFiles, webService, loggedInUserVem);
                    var message = "Descarga finalizada, archivos descargados: " + success + " de " + formBuilderCsvFiles.Length;
                    _workerObject.txtResults.Invoke((MethodInvoker) delegate
                    {
                        _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] " + message;
                    });
                    _workerObject.ProgressBar.Invoke((MethodInvoker) delegate
                    {
                        _workerObject.ProgressBar.Value = 100;
                    });

                    _resume += @"
[" + DateTime.Now + @"] " + message;
                    _eventLogger.WriteEntry(message, EventLogEntryType.Information);
                    webService.WriteAppLog(DateTime.Now, message, "", loggedInUserVem);
                }

                // True when the step ran, whatever the per-file results; BeginProcess prints a
                // retry message only for false.
                return true;
            }
            catch (OleDbException exception)
            {
                var msg = "";
                for (var i = 0; i <= exception.Errors.Count - 1; i++)
                {
                    msg += "Message " + (i + 1) + ": " + exception.Errors[i].Message + "\n";
                    msg += "Native: " + exception.Errors[i].NativeError + "\n";
                    msg += "Source: " + exception.Errors[i].Source + "\n";
                    msg += "SQL: " + exception.Errors[i].SQLState + "\n";
                }
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.txtResults.Text = Environment.NewLine + "[" + DateTime.Now + "] Status: " + msg;
                });
                _resume += @"
[" + DateTime.Now + @"] Status: " + msg;
                _eventLogger.WriteEntry("Status: " + msg, EventLogEntryType.Error);
                webService.WriteAppLog(DateTime.Now, exception.Message, msg, loggedInUserVem);
                return false;
            }
            catch (Exception ex)
            {
                // This branch writes nothing to the log box; BeginProcess prints the retry message
                // when it sees false.
                _eventLogger.WriteEntry("Status: " + ex.Message + ex.InnerException, EventLogEntryType.Error);
                webService.WriteAppLog(DateTime.Now, "Files download failed: " + ex.Message, ex.StackTrace, loggedInUserVem);
                return false;
            }
        }

        /// <summary>
        /// Descarga de archivos seleccionados a tierra.
        /// </summary>
        /// <param name="formBuilderFiles"></param>
        /// <param name="webService"></param>
        /// <param name="loggedInUserVem"></param>
        /// <returns></returns>
        private long DownloadCsvFiles(FormBuilderFileManagementVem[] formBuilderFiles, VelmeLor.VelmeLorWs.VelmeLorWs webService, LoggedInUserVem loggedInUserVem)
        {
            // Same progress share as in UploadFiles; it is computed before the path check, so a
            // missing folder returns before any progress is shown.
            var divide = 100 / (double)formBuilderFiles.Length;
            double value = 0;
            var count = 1;
            var success = 0;

            // Files are saved into the same work folder that uploads read from, again taken from
            // the saved file.
            var path = GetFilesPath();

            if (string.IsNullOrWhiteSpace(path))
            {
                MessageBox.Show(@"No se ha seleccionado la carpeta para la descarga de archivos");
                _resume += @"
[" + DateTime.Now + @"] No se ha seleccionado la carpeta para la descarga de archivos";
                _eventLogger.WriteEntry("No se ha seleccionado la carpeta para la descarga de archivos", EventLogEntryType.Warning);
                BtnStop_Click();
                return 0;
            }
            
            foreach (var formBuilderFile in formBuilderFiles)
            {
                // A stop takes effect between files; files not yet reached stay pending on the
                // server.
                if (_stop == false)
                {
                    try
                    {
                        var fileName = formBuilderFile.FileName;

                        _workerObject.txtResults.Invoke((MethodInvoker)delegate {
                            _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] Descargando archivo: " + fileName;
                        });
                        _resume += @"
[" + DateTime.Now + @"] Descargando archivo: " + fileName;

                        try
                        {
                            // The server-given name is resolved against the folder and rejected if
                            // it would land outside it; for folder "C:\Data", "a.csv" gives
                            // "C:\Data\a.csv" while "..\a.csv" throws.
                            var filepath = GetPathInsideFolder(path, fileName);
                            var content = formBuilderFile.File.StoredObject;
                            // FileMode.Create overwrites a file of the same name from an earlier
                            // download.
                            using (var fs = new FileStream(filepath, FileMode.Create, FileAccess.Write))
                            {
                                fs.Write(content, 0, content.Length);
                                fs.Close();
                            }
                            // The status is updated only after the write has finished. If this
                            // call throws, the file stays on disk but is not counted as a success.
                            webService.UpdateFormBuilderFileManagementStatus(formBuilderFile.Id, EFormBuilderStatus.Downloaded, loggedInUserVem);
                            success++;
                        }
                        catch (Exception ex)
                        {
                            _workerObject.txtResults.Invoke((MethodInvoker)delegate {
                                _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] No se pudo descargar el archivo: " + fileName;
                            });
                            _resume += @"
[" + DateTime.Now + @"] No se pudo descargar el archivo: " + formBuilderFile + "\r\nException: " + ex.InnerException + "\r\nStackTrace: " + ex.StackTrace;
                            _eventLogger.WriteEntry("No se pudo descargar el archivo: " + formBuilderFile, EventLogEntryType.Error);
                            webService.WriteAppLog(DateTime.Now, "File cannot be downoaled: " + ex.Message, ex.StackTrace, loggedInUserVem);
                        }

                        // Progress advances for saved and failed files alike; the label is set
                        // directly from this thread.
                        if (ProgressBar != null)
                        {
                            value += divide;

                            lblPercentage.Text = count + @"/" + formBuilderFiles.Length + @"  " + ((int)value).ToString().PadLeft(2, '0') + @"%";
                            count++;

                            _workerObject.txtResults.Invoke((MethodInvoker)delegate {
                                _workerObject.ProgressBar.Value = (int)value;
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        _workerObject.txtResults.Invoke((MethodInvoker)delegate {
                            _workerObject.txtResults.Text += ex;
                        });
                        _resume += @"
[" + DateTime.Now + @"]" + ex;
                        _eventLogger.WriteEntry("Error: " + ex, EventLogEntryType.Error);
                        webService.WriteAppLog(DateTime.Now, ex.Message, ex.StackTrace, loggedInUserVem);                        
                    }

                    // Keeps the newest line in view after each file.
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject.txtResults.SelectionStart = _workerObject.txtResults.Text.Length;
                    });
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject.txtResults.ScrollToCaret();
                    });
                }
                else
                {
                    // Disables Stop and confirms the flag on the UI thread, then leaves the loop;
                    // BeginProcess later restores the buttons.
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        BtnStop.Enabled = false;
                    });
                    _workerObject.txtResults.Invoke((MethodInvoker)delegate
                    {
                        _workerObject._stop = true;
                    });
                    break;
                }
            }
            return success;
        }

        /// <summary>
        /// Obtiene la ruta completa del archivo dentro de la carpeta indicada.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static string GetPathInsideFolder(string folder, string fileName)
        {
            // The folder is made absolute and given exactly one trailing separator, so a sibling
            // such as "C:\DataX" does not pass the prefix check against "C:\Data\".
            var baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves "." and ".." parts, so the check below sees where the file
            // would really be written.
            var full = Path.GetFullPath(Path.Combine(baseFull, fileName));
            // A rooted file name also fails, because Path.Combine then returns the name itself.
            // OrdinalIgnoreCase follows Windows path comparison. The IOException is caught per
            // file in DownloadCsvFiles, and that file is counted as failed.
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                throw new IOException("El nombre de archivo queda fuera de la carpeta de descarga: " + fileName);
            return full;
        }

        /// <summary>
        /// Obtiene el tipo de archivo por medio del nombre de este mismo.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static EFileType? GetTypeByFileName(string fileName)
        {
            // Collects the letters of the name before its first dot; digits are gathered
            // separately and spaces and symbols are dropped. For "OE 123.xls" this gives "oe",
            // which maps to BoardingOrder.
            var s = string.Empty;
            var num = string.Empty;
            // FormD splits accented letters into a base letter and a combining mark, and the mark
            // is not a letter, so "Líneas de transporte.xls" yields "lineasdetransporte".
            var newString = fileName.Normalize(NormalizationForm.FormD).ToLower();
            foreach (char c in newString)
            {
                // Stops at the first dot, so anything after it, including the extension and any
                // dotted part of the name, is ignored.
                if (c == '.')
                    break;
                if (char.IsLetter(c))
                    s += c;
                else if (char.IsNumber(c))
                    num += c;
            }

            // The longer names match when contained anywhere in the letters; the short codes below
            // must match exactly, so "oex" is not BoardingOrder.
            if (s.Contains("lineasdetransporte") || s.Contains("laneasdetransporte"))
            {
                return EFileType.TransportLineExcel;
            }
            if (s.Contains("operadorestransportistas"))
            {
                return EFileType.OperatorExcel;
            }
            // Exact matches mean the name may have no letters besides the code, digits and symbols
            // being ignored.
            if (s.Equals("oe"))
            {
                return EFileType.BoardingOrder;
            }
            if (s.Equals("f"))
            {
                return EFileType.BillLoad;
            }
            if (s.Equals("ce"))
            {
                return EFileType.DateTransportDeliveryExcel;
            }
            return null;
        }

        /// <summary>
        /// Obtiene el token del archivo de configuracion.
        /// </summary>
        /// <returns></returns>
        private string GetToken()
        {
            // Same URI-to-path steps as in BtnAutoRun_Click.
            var exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            const string PathF = "\\Config.txt";
            string filePath = exePath + PathF;
            filePath = filePath.Substring(6);

            if (_workerObject == null)
            {
                _workerObject = this;
            }
            _resume += @"
[" + DateTime.Now + @"] Buscando token en archivo: " + filePath;

            var ticketConnectorVem = new ConfigurationVem
            {
                LastRunList = new List<DateTime>()
            };
            // The token is read from the file on every pass of the worker loop, so a saved change
            // applies from the next cycle.
            if (File.Exists(filePath))
            {
                var fileText = File.ReadAllText(filePath);
                var byteArray = Encoding.UTF8.GetBytes(fileText);
                var stream = new MemoryStream(byteArray);
                var xmlData = XDocument.Load(stream);
                XmlCreatorBc.GetDataFromXml(xmlData.ToString(), ticketConnectorVem);
                _resume += @"
[" + DateTime.Now + @"] Archivo de configuración encontrado y cargado";
            }
            else
            {
                // A missing file is written from the text boxes, but the token returned is the one
                // in the object built above, not the one just written.
                CreateOrUpdateFile();
            }

            // The value is passed unchecked to the token validation in BeginProcess.
            return ticketConnectorVem.Token;
        }

        /// <summary>
        /// Actualiza el archivo de configuración con el nuevo dato y lo vuelve a guardar
        /// </summary>
        /// <param name="path"></param>
        private void UpdateRunAtStart(string path)
        {
            // All fields must be filled before the flag is changed, so a missing file can be
            // written complete in the next step.
            var valid = VerifyTxtValues();
            if (!valid)
                return;

            // A missing file is first written from the text boxes, which were just checked, then read.
            var configData = GetConfigVem() ?? GetConfigVem();
            // Flips the stored flag and sets the button label to the action the next click would
            // take.
            if (configData.Autorun == false)
            {
                configData.Autorun = true;
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.BtnAutoRun.Text = "No iniciar automáticamente al ejecutar en segundo plano";
                });
                
            }
            else
            {
                configData.Autorun = false;
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.BtnAutoRun.Text = "Iniciar automáticamente al ejecutar en segundo plano";
                });
            }

            // Rewrites the whole file from the object read above, so its other values are kept.
            var xmlRequest = XmlCreatorBc.CreateXml(configData);
            if (!File.Exists(path))
            {
                _workerObject.txtResults.Invoke((MethodInvoker)delegate
                {
                    _workerObject.txtResults.Text += Environment.NewLine + "[" + DateTime.Now + "] No se encontró el archivo de configuración: " + path + Environment.NewLine + "Creando archivo";
                });
                File.Create(path).Dispose();
                using (TextWriter tw = new StreamWriter(path))
                {
                    tw.WriteLine(xmlRequest);
                    tw.Close();
                }
            }
            else if (File.Exists(path))
            {
                TextWriter tw = new StreamWriter(path);
                tw.WriteLine(xmlRequest);
                tw.Close();
            }
        }

        /// <summary>
        /// Método encargado Finalizar la aplicación.
        /// </summary>
        private void Exit(FormClosingEventArgs e)
        {
            // Requests a stop the same way the worker does, then deals with a thread that is still
            // running.
            BtnStop_Click();
            // Only a worker that is still running needs the steps below; otherwise the method goes
            // straight to the shutdown log.
            if (_workerObject._workerThread != null)
                if (_workerObject._workerThread.IsAlive)
                {
                    // Ends the message loop of this UI thread before the worker is aborted.
                    Application.ExitThread();
                    GC.Collect();
                    // Abort interrupts the worker wherever it is, including inside a sleep or a
                    // service call.
                    _workerObject._workerThread.Abort();
                    // Close is cancelled and _closeForm is set, but the Environment.Exit below
                    // still ends the process.
                    e.Cancel = true;
                    _closeForm = true;
                }
            // The shutdown entry is sent only when a login happened in this session; any failure
            // here still ends the process.
            try
            {
                if (_loggedInUserVem != null)
                {
                    var webService = new VelmeLor.VelmeLorWs.VelmeLorWs();
                    webService.WriteAppLog(DateTime.Now, "Connector Shut Down", "", _loggedInUserVem);
                }

                // Ends the process with code 0 whether or not the worker was running.
                Environment.Exit(0);
            }
            catch (Exception)
            {
                Environment.Exit(0);
            }
            
            
        }

        #region Reached texbox change

        /// <summary>
        /// Subscribed to txtResults.TextChanged in InitializeComponent; removing it means removing
        /// that subscription too.
        /// </summary>
        private void txtResults_TextChanged(object sender, EventArgs e)
        {
          
        }

        #endregion

        #region Unused

        /// <summary>
        /// Subscribed to panel1.Paint in InitializeComponent; it draws nothing, so the panel paints
        /// as usual.
        /// </summary>
        private void panel1_Paint(object sender, PaintEventArgs e)
        {
        }

        private void label4_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Subscribed to lblPercentage.Click in InitializeComponent; clicks on the label do
        /// nothing.
        /// </summary>
        private void lblPercentage_Click(object sender, EventArgs e)
        {
        }

        #endregion
    }
}
