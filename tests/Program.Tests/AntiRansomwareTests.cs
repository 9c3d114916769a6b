/*
 * Tests the AntiRansomware program: the state machine's start paths, the merge of stored template
 * choices with the definition files, threat-level resets pausing the monitors, and the vaccine
 * files. The tests share process-wide state: the template folder beside the test binaries, the
 * SystemRoot environment variable, Api.GuardingTemplate and the test log. Each test restores what
 * it changes in a finally block. Log checks take a TestLog mark before acting and read only what
 * was written after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using AntiRansomware.Model;
using AntiRansomware.ViewModel;
using AntiRansomware.ViewModel.ValueObjects;
using KKCore.Model;
using Monitor;
using Xunit;

namespace Program.Tests
{
    public class AntiRansomwareTests
    {
        /// <summary>
        /// This is the template definition folder next to the test binaries. The template test adds
        /// two JSON files here and deletes them once Initialise has read them.
        /// </summary>
        private static readonly string TemplateFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "RansomewareTemplates");

        [Fact]
        public void StartMovesToNoUserOnAFirstRunAndToSupportStep6InSafeMode()
        {
            // Start(true, false) leaves the machine in NoUser until ConfirmEvent moves it to
            // Running. After that, ConfirmEvent can no longer fire.
            var firstRun = new StateMaschiene();
            firstRun.Start(true, false);
            Assert.Same(BaseState.NoUser, firstRun.AppState);
            firstRun.Fire(BaseEvent.ConfirmEvent);
            Assert.Same(BaseState.Running, firstRun.AppState);
            Assert.False(firstRun.CanFire(BaseEvent.ConfirmEvent));

            // SupportStep6 belongs to the program's own State class, not to BaseState.
            var safeMode = new StateMaschiene();
            safeMode.Start(true, true);
            Assert.Same(State.SupportStep6, safeMode.AppState);

            var again = new StateMaschiene();
            again.Start(false, false);
            Assert.Same(BaseState.Running, again.AppState);
        }

        [Fact]
        public void TemplatesMergeTheStoredSelectionWithTheFilesAndIsUsedSwitchesThem()
        {
            // One definition has an Id and one has none. The test expects only TestNew to join the
            // selection, so a definition without an Id is skipped.
            File.WriteAllText(Path.Combine(TemplateFolder, "TestNewDefinition.json"), "{ \"Id\": \"TestNew\", \"Name\": \"New\" }");
            File.WriteAllText(Path.Combine(TemplateFolder, "TestNoIdDefinition.json"), "{ \"Name\": \"No id\" }");
            // This is the stored selection. Locky is switched off, and TestGone has no definition
            // file, so Initialise is expected to drop it.
            var stored = new ObservableCollection<UsedTemplates>
            {
                new UsedTemplates { TemplateId = "Locky", IsUsed = false },
                new UsedTemplates { TemplateId = "TestGone", IsUsed = true }
            };
            var monitor = new MonitorViewModel();
            try
            {
                monitor.Initialise(stored);
            }
            finally
            {
                // The files are deleted in finally so a failing Initialise leaves no stray
                // definitions. Initialise must have read them by the time it returns.
                File.Delete(Path.Combine(TemplateFolder, "TestNewDefinition.json"));
                File.Delete(Path.Combine(TemplateFolder, "TestNoIdDefinition.json"));
            }

            // Initialise edits the stored collection in place rather than replacing it, so the
            // caller's settings object sees the merge.
            Assert.Same(stored, monitor.Templates);
            // Expected result: TestGone removed, Locky kept, TestNew added. Sorting makes the
            // check independent of file enumeration order.
            Assert.Equal(new[] { "Locky", "TestNew" }, monitor.Templates.Select(t => t.TemplateId).OrderBy(id => id));
            var locky = monitor.Templates.Single(t => t.TemplateId == "Locky");
            var added = monitor.Templates.Single(t => t.TemplateId == "TestNew");
            // A stored entry keeps its IsUsed flag, while a template new to the selection starts
            // as used. Api.GuardingTemplate holds exactly the templates in use.
            Assert.False(locky.IsUsed);
            Assert.DoesNotContain(locky.Template, Api.GuardingTemplate);
            Assert.True(added.IsUsed);
            Assert.Contains(added.Template, Api.GuardingTemplate);

            // Setting IsUsed adds the template to Api.GuardingTemplate, or removes it, at once,
            // without another Initialise.
            locky.IsUsed = true;
            Assert.Contains(locky.Template, Api.GuardingTemplate);
            locky.IsUsed = false;
            Assert.DoesNotContain(locky.Template, Api.GuardingTemplate);
            Assert.False(locky.IsActivated);
        }

        [Fact]
        public void ResetAllThreatLevelsPausesAndRestartsTheMonitors()
        {
            // Folder monitors are set up through MainViewModel, which is WPF; the process monitor is not.
            var monitor = new MonitorViewModel();
            // Records IsMonitorPaused at every property change. The expected [true, false] means
            // exactly two notifications: one on pausing and one on resuming.
            var paused = new List<bool>();
            monitor.PropertyChanged += (s, e) => paused.Add(monitor.IsMonitorPaused);
            // Only log lines written after this mark are checked, since the test log is shared.
            var mark = TestLog.Mark();

            // A pause of 0 seconds lets the monitors resume at once, and Wait blocks until the
            // restart is done.
            monitor.ResetAllThreatLevels(0).Wait();

            Assert.Equal(new[] { true, false }, paused);
            var log = TestLog.Since(mark);
            // The process monitor must log its stop before its start. The whole log is passed as
            // the failure message.
            var stopped = log.IndexOf("process monitor stopped", StringComparison.Ordinal);
            Assert.True(stopped >= 0 && log.IndexOf("process monitor started", StringComparison.Ordinal) > stopped, log);
        }

        [Fact]
        public void VaccineFilesAreWrittenOnce()
        {
            // SystemRoot is pointed at a fresh temp folder so the vaccine writes there. It is
            // restored in finally because the environment is shared by the whole test process.
            var systemRoot = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var saved = Environment.GetEnvironmentVariable("SystemRoot");
            Environment.SetEnvironmentVariable("SystemRoot", systemRoot);
            try
            {
                // A file that already exists must be left untouched by the vaccine.
                File.WriteAllText(Path.Combine(systemRoot, "infpub.dat"), "already there");
                var vaccine = new RansomwareVaccinViewModel();
                Vaccinate(vaccine);
                // The new cscc.dat is expected to hold the 100 bytes 0 to 99.
                Assert.Equal(Enumerable.Range(0, 100).Select(i => (byte)i), File.ReadAllBytes(Path.Combine(systemRoot, "cscc.dat")));
                Assert.Equal("already there", File.ReadAllText(Path.Combine(systemRoot, "infpub.dat")));

                // On a second run with the same instance, an existing cscc.dat with other content
                // must not be rewritten.
                File.WriteAllText(Path.Combine(systemRoot, "cscc.dat"), "kept");
                Vaccinate(vaccine);
                Assert.Equal("kept", File.ReadAllText(Path.Combine(systemRoot, "cscc.dat")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SystemRoot", saved);
            }
        }

        /// <summary>
        /// Only PlatformNotSupportedException is swallowed, so the file checks still run where
        /// removing permissions is not possible. Those checks rely on the files being written
        /// before the permissions step.
        /// </summary>
        private static void Vaccinate(RansomwareVaccinViewModel vaccine)
        {
            try
            {
                vaccine.BADRabbitVaccin();
            }
            catch (PlatformNotSupportedException)
            {
                // Mono has no file access-control lists, so the permissions of a new file can't be taken away here.
            }
        }
    }
}
