using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using IxneVan;

namespace SView.Convert.Tasks
{
    /// <summary>
    /// Runs the queued tasks, at most MaxTaskCount at once, each through the converter program of
    /// its format pair: the .exe beside the pair's ConfigFile under the program folder, started
    /// with the input file, the output file and a settings file. Exit code 0 with the output
    /// present is finished, anything else failed.
    /// </summary>
    public class ConvertService
    {
        /// <summary>
        /// Raised, on the thread that runs the task, after a change of the task has been saved.
        /// </summary>
        public event Action<ConvertTask> TaskChanged;

        private DBManager dbManager;
        private int maxTaskCount;
        private int runningCount = 0;
        private List<ConvertTask> waitingTasks = new List<ConvertTask>();

        public ConvertService(DBManager dbManager, int maxTaskCount)
        {
            this.dbManager = dbManager;
            this.maxTaskCount = maxTaskCount;
        }

        public int GetMaxTaskCount()
        {
            return maxTaskCount;
        }

        public void SetMaxTaskCount(int count)
        {
            lock (waitingTasks)
            {
                maxTaskCount = count;
            }
            StartWaitingTasks();
        }

        /// <summary>
        /// Stores new tasks as waiting and queues them.
        /// </summary>
        public void AddTasks(IEnumerable<ConvertTask> tasks)
        {
            foreach (ConvertTask task in tasks)
            {
                task.State = ConvertTask.ConvertState.等待;
                task.CreateTime = Now();
                dbManager.AddTask(task);
                Queue(task);
            }
        }

        /// <summary>
        /// Queues a stored task, such as one still waiting from an earlier run.
        /// </summary>
        public void Queue(ConvertTask task)
        {
            lock (waitingTasks)
            {
                waitingTasks.Add(task);
            }
            StartWaitingTasks();
        }

        private void StartWaitingTasks()
        {
            lock (waitingTasks)
            {
                while (runningCount < maxTaskCount && waitingTasks.Count > 0)
                {
                    ConvertTask task = waitingTasks[0];
                    waitingTasks.RemoveAt(0);
                    runningCount++;
                    // A thread of its own: the run waits for the converter program to exit.
                    Thread thread = new Thread(() => Run(task));
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
        }

        private void Run(ConvertTask task)
        {
            try
            {
                task.State = ConvertTask.ConvertState.转换中;
                task.BeginTime = Now();
                Changed(task);
                bool finished = RunConverter(task);
                task.State = finished ? ConvertTask.ConvertState.完成 : ConvertTask.ConvertState.失败;
                task.FinishTime = Now();
                Changed(task);
            }
            finally
            {
                lock (waitingTasks)
                {
                    runningCount--;
                }
                StartWaitingTasks();
            }
        }

        private static bool RunConverter(ConvertTask task)
        {
            InOutPutInfo info = Util.GetFormatInfo(task);
            if (info == null)
            {
                return false;
            }
            string outputFile = Util.GetSvlFilePath(task);
            string converter = Environment.CurrentDirectory + Path.ChangeExtension(info.ConfigFile, ".exe");
            string configFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\TalraTo\\IxneVan\\6.2" + info.ConfigFile;
            string taskConfigFile = null;
            try
            {
                if (!string.IsNullOrEmpty(task.StrConfig))
                {
                    taskConfigFile = Path.GetTempFileName();
                    File.WriteAllText(taskConfigFile, task.StrConfig);
                    configFile = taskConfigFile;
                }
                ProcessStartInfo startInfo = new ProcessStartInfo(converter, string.Format("\"{0}\" \"{1}\" \"{2}\"", task.FilePath, outputFile, configFile));
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    if (process.ExitCode != 0 || !File.Exists(outputFile))
                    {
                        return false;
                    }
                }
                task.SvlFileSize = ConvertTask.SizeText(new FileInfo(outputFile).Length);
                return true;
            }
            catch (Exception)
            {
                // A converter that cannot be started, or a settings file that cannot be written,
                // fails the task; the run's thread must not end the program.
                return false;
            }
            finally
            {
                if (taskConfigFile != null)
                {
                    File.Delete(taskConfigFile);
                }
            }
        }

        private void Changed(ConvertTask task)
        {
            dbManager.UpdateTask(task);
            if (TaskChanged != null)
            {
                TaskChanged(task);
            }
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
