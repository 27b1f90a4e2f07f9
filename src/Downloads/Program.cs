/*
 * Entry point that either runs a file-type registration task without a window or runs the main
 * form. A single argument of "-" registers the file type, and a single empty argument removes the
 * registration. Both require administrator rights. The process exits with 0 on success, 1 without
 * administrator rights, and 2 when the operation fails. Any other arguments go to MainForm. After
 * the form's message loop ends, each existing path in the shared FilesToDelete list is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace App.Downloads {
    static class Program {
        [STAThread()]
        static void Main(string[] args) {
            if (args.Length == 1 && (args[0].Equals("-") || args[0].Equals(""))) {
                switch (MainForm.IsAdministrator()) {
                    case false:
                        Environment.Exit(1);
                        break;

                    default:
                        switch (args[0].Equals("-")) {
                            case false:
                                switch (MainForm.RemoveRegistration()) {
                                    case false:
                                        Environment.Exit(2);
                                        break;

                                    default:
                                        Environment.Exit(0);
                                        break;
                                }
                                break;

                            default:
                                switch (MainForm.RegisterFileType()) {
                                    case false:
                                        Environment.Exit(2);
                                        break;

                                    default:
                                        Environment.Exit(0);
                                        break;
                                }
                                break;
                        }
                        break;
                }
            } else {
                Application.EnableVisualStyles();
                // Must be called before any window is created, so it comes before the form is
                // constructed.
                Application.SetCompatibleTextRenderingDefault(false);
                MainForm form = new MainForm();
                form.Arguments = args;
                Application.Run(form);
            }

            // Reached only on the form path, because Environment.Exit ends the process before this
            // loop. Failures to delete are ignored.
            foreach (string fileName in FilesToDelete) {
                switch (File.Exists(fileName)) {
                    case false:
                        break;

                    default:
                        try {
                            File.Delete(fileName);
                        }
                        catch {
                        }
                        break;
                }
            }
        }

        public static List<string> FilesToDelete = new List<string>();
    }
}
