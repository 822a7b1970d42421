/*
 * Runs DBManager and ConvertService for real against a database file in a new temporary folder.
 * The constructor points the process-wide current directory and the static Options.infoList at one
 * STEP to SVL2.0 format row; Dispose restores the directory and deletes the folder. xUnit builds a
 * new instance for each test, so each test gets its own folder and database. One test checks that
 * stored tasks and their settings text read back. The other queues five tasks on a limit of two
 * and watches TaskChanged to measure how many run at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SView.Convert.Tasks;
using Xunit;

namespace IxneVan.Tests
{
    /// <summary>
    /// The task database and the conversion service, run through the converter stand-in that the
    /// build puts in the output folder.
    /// </summary>
    public class ConvertServiceTests : IDisposable
    {
        private string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Saved because the constructor changes the current directory for the whole process, and
        /// Dispose puts it back.
        /// </summary>
        private string currentDirectory = Environment.CurrentDirectory;
        private DBManager dbManager;

        public ConvertServiceTests()
        {
            Directory.CreateDirectory(directory);
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The row's InputFormat and OutputFormat strings are the same as the FileType and
            // OutputFileType that NewTask sets.
            Options.infoList = new List<InOutPutInfo>
            {
                new InOutPutInfo { InputFormat = "STEP (*.stp)", InputFormatExt = "*.stp", OutputFormat = "SVL2.0 (*.svlx)", OutputFormatExt = ".svlx", ConfigFile = @"\Converters\SVL2.0\CadConverter\CadConverter.config" }
            };
            dbManager = new DBManager(Path.Combine(directory, "sview.s3db"));
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = currentDirectory;
            Directory.Delete(directory, true);
        }

        private ConvertTask NewTask(string name)
        {
            // The input and output both live in the temporary folder, and the output is expected
            // as name plus the row's ".svlx", as the check on part0.svlx shows.
            return new ConvertTask { Name = name, FilePath = Path.Combine(directory, name + ".stp"), FileType = "STEP (*.stp)", OutputFileType = "SVL2.0 (*.svlx)", OutputPath = directory };
        }

        [Fact]
        public void ATasksSettingsChangedByUpdateConfigAreReadBack()
        {
            ConvertTask task = NewTask("part");
            dbManager.AddTask(task);
            dbManager.AddTask(NewTask("other"));
            dbManager.UpdateConfig(task.ID, "<ConvertConfig />");

            // A second DBManager opened on the same file makes the checks cover what was stored,
            // not an in-memory list. The test expects rows back in insertion order.
            List<ConvertTask> stored = new DBManager(Path.Combine(directory, "sview.s3db")).GetTasks();
            Assert.Equal(2, stored.Count);
            Assert.Equal("part", stored[0].Name);
            Assert.Equal("<ConvertConfig />", stored[0].StrConfig);
            // Only the task passed to UpdateConfig got settings text; the other row's stays null.
            Assert.Null(stored[1].StrConfig);
        }

        [Fact]
        public void QueuedTasksRunThroughTheConverterNoMoreThanMaxTaskCountAtOnce()
        {
            List<ConvertTask> tasks = new List<ConvertTask>();
            for (int i = 0; i < 4; i++)
            {
                tasks.Add(NewTask("part" + i));
                // Each input gets different text, so the check at the end shows that each output
                // came from its own input.
                File.WriteAllText(tasks[i].FilePath, "model " + i);
            }
            // No file is written for this task, so its run should end in 失败.
            ConvertTask missing = NewTask("missing");
            tasks.Add(missing);

            // The second argument is the most tasks run at once.
            ConvertService service = new ConvertService(dbManager, 2);
            int running = 0, mostRunning = 0;
            // One count per task. Every TaskChanged event whose state is not 转换中 is taken as one
            // run ending.
            CountdownEvent ended = new CountdownEvent(tasks.Count);
            service.TaskChanged += task =>
            {
                // Handlers are called concurrently from task threads, so the counters are only
                // touched under a lock.
                lock (tasks)
                {
                    if (task.State == ConvertTask.ConvertState.转换中)
                    {
                        mostRunning = Math.Max(mostRunning, ++running);
                    }
                    else
                    {
                        running--;
                        ended.Signal();
                    }
                }
                // The handler runs on the task's own thread: holding each run for a moment makes
                // every run that is let start overlap with the others.
                if (task.State == ConvertTask.ConvertState.转换中)
                {
                    Thread.Sleep(300);
                }
            };
            service.AddTasks(tasks);
            // The 60 second cap makes a stuck queue fail the test instead of hanging it.
            Assert.True(ended.Wait(TimeSpan.FromSeconds(60)));

            // Exactly 2 means that the 300 ms hold made runs overlap and that the limit held.
            Assert.Equal(2, mostRunning);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(ConvertTask.ConvertState.完成, tasks[i].State);
                Assert.Equal("model " + i, File.ReadAllText(Path.Combine(directory, "part" + i + ".svlx")));
            }
            Assert.Equal(ConvertTask.ConvertState.失败, missing.State);
            Assert.NotNull(missing.FinishTime);
            // The end state is written back to the database as well, not only to the task object.
            Assert.Equal(ConvertTask.ConvertState.完成, dbManager.GetTasks()[0].State);
        }
    }
}
