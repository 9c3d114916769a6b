/*
 * Creates two fixed-name files in the directory given by SystemRoot, each holding 100 bytes with
 * values 0 through 99, but only when a file is not already there. Each new file then has
 * inheritance turned off and every access rule removed, and the empty rule set is written back.
 * Existing files are left untouched, permissions included.
 */
using AbLog;
using KKCore.Model;
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace AntiRansomware.ViewModel
{
    public class RansomwareVaccinViewModel
    {
        private const string CSCC = "cscc.dat";
        private const string INFPUB = "infpub.dat";
        
        private string CSCCPath;
        private string INFPUBPath;
        /// <summary>
        /// Read once at construction; if SystemRoot is unset this is null, and Path.Combine then
        /// throws ArgumentNullException, which the IOException handler below does not catch.
        /// </summary>
        private string WINPath = Environment.GetEnvironmentVariable("SystemRoot");


        public RansomwareVaccinViewModel()
        {
           
        }

        public void BADRabbitVaccin()
        {

            // Paths are rebuilt on every call from the stored directory.
            CSCCPath = Path.Combine(WINPath, CSCC); 
            INFPUBPath = Path.Combine(WINPath, INFPUB);
            try
            {
                if (!File.Exists(CSCCPath))
                {
                    using (FileStream fs = File.Create(CSCCPath))
                    {
                        for (byte i = 0; i < 100; i++)
                        {
                            fs.WriteByte(i);
                        }
                        RemoveFileInheritance(CSCCPath);
                        
                    }
                    Log.Info("cscc created");
                }


                if (!File.Exists(INFPUBPath))
                {
                    using (FileStream fr = File.Create(INFPUBPath))
                    {
                        for (byte i = 0; i < 100; i++)
                        {
                            fr.WriteByte(i);
                        }
                        RemoveFileInheritance(INFPUBPath);
                        Log.Info("infpub created");
                    }

                }

            }
            catch (IOException ioex)
            {
                Log.Error("IOException during Bad Rabbit Vaccination : " + ioex);
            }
        }

        public void RemoveFileInheritance(string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            var fileSecurity = fileInfo.GetAccessControl();

            // Deaktiviere die Vererbung von Berechtigungen
            fileSecurity.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);

            // Both explicit and inherited rules are requested, with identities given as account
            // names, so every remaining rule is collected for removal.
            var rules = fileSecurity.GetAccessRules(true, true, typeof(NTAccount));

            foreach (FileSystemAccessRule rule in rules)
            {
                fileSecurity.RemoveAccessRule(rule);
            }

            // Anpassungen im Objekt fileSecurity inkl. der leeren Regelsätze übertragen

            File.SetAccessControl(filePath, fileSecurity);
        }
    
    }
}
