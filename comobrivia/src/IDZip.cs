/*
 * Creates and extracts zip archives through the Chilkat Zip component. The static Zip overloads
 * fill in an empty destination and an empty password, then hand off to the four-argument version.
 * That version derives a .zip path next to the source when none is given, builds a new archive,
 * optionally password-protects it, appends a directory tree or one file, and writes it out. The
 * Unzip overloads likewise default to the archive's own folder and extract into it. Every Chilkat
 * failure surfaces as an Exception carrying LastErrorText, and each static call builds its own Zip
 * object.
 */
using System;
using IO = System.IO;
using Chilkat;


namespace com.obrivia {
    public class IDZip {
        /// <summary>
        /// Built and unlocked per instance and exposed through GetNative; the static methods cannot
        /// reach it.
        /// </summary>
        private Chilkat.Zip zip = new Chilkat.Zip();
        public IDZip() {
            zip.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
        }

        public Zip GetNative() {
            return zip;
        }
        /// <summary>
        /// Zip a file or a directory onto a file that ends in .zip
        /// </summary>
        /// <param name="SrcPath">Directory or file to zip</param>
        public static string Zip(IWebEntryPoint MainFrm, string SrcPath) {
            return Zip(MainFrm, SrcPath, "");
        }
        public static string Zip(IWebEntryPoint MainFrm, string SrcPath, string DstPath) {
            return Zip(MainFrm, SrcPath, DstPath, "");
        }
        public static string Zip(IWebEntryPoint MainFrm, string SrcPath, string DstPath, string Pwd) {
            // Reads the source's attributes first, so a missing path throws here before any
            // archive is started.
            bool IsDir = (IO.File.GetAttributes(SrcPath) & IO.FileAttributes.Directory) == IO.FileAttributes.Directory;

            if (DstPath.Length == 0) {
                if (IsDir || !IO.Path.HasExtension(SrcPath)) {
                    DstPath = SrcPath + ".zip";
                } else {
                    DstPath = SrcPath.Substring(0, SrcPath.Length - IO.Path.GetExtension(SrcPath).Length) + ".zip";
                }
                // Only a derived destination is passed to AddTempFile; an explicit DstPath is left
                // to the caller.
                MainFrm.AddTempFile(DstPath);
            }

            Chilkat.Zip zip = new Chilkat.Zip();
            bool success = zip.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
            // Chilkat's working files go in the destination's folder.
            zip.TempDir = IO.Path.GetDirectoryName(DstPath);


            success = zip.NewZip(DstPath);
            if (success != true) {
                throw new Exception(zip.LastErrorText);
            }
            if (Pwd != null && Pwd.Length > 0) {
                zip.SetPassword(Pwd);
                zip.PasswordProtect = true;
            }

            if (IsDir) {
                // Append files and subdirs from a directory tree.
                if (!SrcPath.EndsWith("/") && !SrcPath.EndsWith("\\")) {
                    SrcPath += "/";
                }
                success = zip.AppendFiles(SrcPath + "*", true);
                if (success != true) {
                    throw new Exception(zip.LastErrorText);
                }
            } else {
                success = zip.AppendOneFileOrDir(SrcPath, false);
                if (success != true) {
                    throw new Exception(zip.LastErrorText);
                }
            }

            success = zip.WriteZipAndClose();
            if (success != true) {
                throw new Exception(zip.LastErrorText);
            }
            return DstPath;
        }

        /// <summary>
        /// Unzip a file 
        /// </summary>
        /// <param name="SrcPath">File to unzip</param>
        /// <returns>The destination path.</returns>
        public static string Unzip(string SrcPath) {
            return Unzip(SrcPath, "");
        }
        public static string Unzip(string SrcPath, string DstPath) {
            return Unzip(SrcPath, DstPath, "");
        }
        public static string Unzip(string SrcPath, string DstPath, string Pwd) {
            Chilkat.Zip zip = new Chilkat.Zip();
            bool success = zip.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
            if (DstPath.Length == 0) {
                // Default target is the archive's own folder plus a separator, e.g. C:\in\a.zip
                // extracts into C:\in\.
                DstPath = IO.Path.GetDirectoryName(SrcPath) + IO.Path.DirectorySeparatorChar;
            }

            success = zip.OpenZip(SrcPath);
            if (success != true) {
                throw new Exception(zip.LastErrorText);
            }
            // The password is applied only when the opened archive reports itself as protected.
            if (Pwd != null && Pwd.Length > 0 && zip.PasswordProtect) {
                zip.SetPassword(Pwd);
            }
            int numFilesOrDirsUnzipped = zip.Unzip(DstPath);
            // Unzip returns the number of entries extracted, or a negative number on failure.
            if (numFilesOrDirsUnzipped < 0) {
                throw new Exception(zip.LastErrorText);
            }
            zip.CloseZip();
            return DstPath;
        }
    }
}
