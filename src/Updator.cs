/*
 * Runs as a Windows service that checks every five seconds whether a newer build of another
 * service is waiting. When one is, it stops that service, replaces the files in its folder with
 * the update's files, deletes the update folder and starts the service again. The timer handler
 * pauses the timer during each check and resumes it afterwards, so a slow update holds off the
 * next check. DBWUpdater.CompareUpdaterVersions makes the version decision from the update
 * descriptor file and the installed info file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using com.obrefen.mivatia.beautywall.core;
using com.obrefen.mivatia.beautywall.core.Model;
using Timer = System.Timers.Timer;

namespace UpdatingUpdator
{
    public class Updator : ServiceBase
    {
        private Timer updateCheckTimer;
        private IContainer components = null;

        public Updator()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            Log.Info("------------------------------------------------------------");
            Log.Info(Standard.LogEventLogName + " started.");
            updateCheckTimer = new Timer();
            updateCheckTimer.Elapsed += UpdateCheckEvent;
            // The interval is in milliseconds. AutoReset keeps its default, so the handler's own
            // Stop and Start calls pace the checks.
            updateCheckTimer.Interval = 5000; //5 seconds
            updateCheckTimer.Start();
        }

        private void UpdateCheckEvent(object sender, ElapsedEventArgs e)
        {
            Log.Debug("Service Updater: " + DateTime.Now.ToString());
            // The timer is restarted at the end even when the check throws, because the catch
            // below swallows every exception.
            updateCheckTimer.Stop();
            try
            {
                var currentFile = Standard.MainFolderPath + Standard.ServiceFolder + "\\" + Standard.InfoFilename;
                var newFile = Standard.MainFolderPath + Standard.UpdateAtFilename;
                var newInfo = DBWUpdater.CompareUpdaterVersions(newFile, currentFile);
                // A null result or an empty UpdateFolder both count as no pending update and are
                // logged the same way.
                if (newInfo != null && !newInfo.UpdateFolder.Equals(""))
                {
                    if (newInfo.IsNewer)
                        UpdateService(newInfo);
                }
                else
                {
                    Log.Debug("The file doesn't exist");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            updateCheckTimer.Start();
        }

        private static void UpdateService(UpdateInfo newInfo)
        {
            Log.Info("------------------------------------------------------");
            Log.Info("Updating the main service");


            // This controls the service named by Standard.ProcessUpdateService, not this one.
            var controller = new ServiceController(Standard.ProcessUpdateService);

            Log.Debug("Stopping service");
            try
            {
                // Stop is requested only when the service is running. If it throws, for example
                // because the service is not installed, the error is logged and the update goes
                // on.
                if (controller.Status == ServiceControllerStatus.Running)
                    controller.Stop();
            }
            catch (Exception ex)
            {
                Log.Debug(ex.Message);
            }

            Log.Debug("Waiting for complete stop");
            // If the service is not stopped within 30 seconds, WaitForStatus throws. That
            // exception reaches UpdateCheckEvent's catch, so no files are touched.
            controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));

            Thread.Sleep(5000);

            Log.Debug("Update folder location: " + newInfo.UpdateFolder);

            var currentFolderPath = Standard.MainFolderPath + Standard.ServiceFolder;
            var newFolderPath = Standard.MainFolderPath + newInfo.UpdateFolder + "\\" + Standard.ServiceFolder;

            try
            {
                // The update copy is deleted only after the copy into the emptied current folder
                // succeeds, so the update source survives a failed copy.
                DBWUpdater.EmptyFolder(currentFolderPath);
                Log.Debug("Moving updated service files : " + newFolderPath + " to current " + currentFolderPath);
                DBWUpdater.DirectoryCopy(newFolderPath, currentFolderPath, true);
                Directory.Delete(newFolderPath, true);
                // The update's parent folder is removed only when it has no subfolders left.
                if (Directory.GetDirectories(Standard.MainFolderPath + newInfo.UpdateFolder).Length == 0)
                    Directory.Delete(Standard.MainFolderPath + newInfo.UpdateFolder, true);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                if (!Directory.Exists(currentFolderPath))
                {
                    Log.Error("Update failed and left no UpdateService folder!");
                    try
                    {
                        Log.Debug("Oh oh we seem to have a little problem...");
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Unable to restore UpdateService! Service is broken!");
                        Log.Error(ex);
                    }
                }
            }
            Log.Debug("Starting Service");
            // Start runs even after a failed copy, because the catch above does not return. A
            // start timeout throws to the caller's catch.
            controller.Start();
            controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
        }

        protected override void OnStop()
        {
            Log.Info("Service stopped");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Service1";
        }
    }
}
