/*
 * Builds zip archives with SharpZipLib, either from a list of files or from a folder, as one
 * archive or as one archive per file, and extracts archives into a single folder. Every zipping
 * method ends in ZipFiles. ZipFiles checks its input, skips missing files, writes entries in 4 KB
 * chunks and deletes the sources only after the archive has been written. Errors are logged rather
 * than thrown: the zip methods return nothing, while ExtractZip returns whether it finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

/// <summary>
/// 文件压缩工具
/// </summary>
public static class ZipFileHelper
{
    /// <summary>Compression levels of the zip methods: 0 only stores the files.</summary>
    public static class CompressionLevel
    {
        /// <summary>
        /// ZipFiles accepts levels 0 to 9. Any other value makes it return without writing.
        /// </summary>
        public const int Level0 = 0;
    }

    public static void ZipFiles(string[] zipFilePaths, string outputFilePath, int compressionLevel, bool delSource, string rootDir = null)
    {
        try
        {
            // Bad arguments are logged, and the method returns without touching any file.
            if (zipFilePaths == null || zipFilePaths.Length == 0 || String.IsNullOrEmpty(outputFilePath))
            {
                if (zipFilePaths == null)
                {
                    MTDebug.LogError("[ZipFileHelper] zipFilePaths == null");
                }
                else if (zipFilePaths.Length == 0)
                {
                    MTDebug.LogError("[ZipFileHelper] zipFilePaths.Length == 0");
                }
                else if (String.IsNullOrEmpty(outputFilePath))
                {
                    MTDebug.LogError("[ZipFileHelper] string.IsNullOrEmpty(outputFilePath)");
                }
                return;
            }

            // Out-of-range levels return silently, without a log entry.
            if (compressionLevel < 0 || compressionLevel > 9)
            {
                return;
            }

            //有效的压缩文件（判断文件是否存在)
            var validZipFilePaths = new List<string>(zipFilePaths.Length);
            for (int i = 0; i < zipFilePaths.Length; i++)
            {
                if (File.Exists(zipFilePaths[i]))
                {
                    validZipFilePaths.Add(zipFilePaths[i]);
                }
            }
            // When none of the files exist, any existing output file is left as it was.
            if (validZipFilePaths.Count == 0)
            {
                return;
            }


            if (File.Exists(outputFilePath))
            {
                File.Delete(outputFilePath);
            }

            //创建压缩文件夹
            var outputDir = Path.GetDirectoryName(outputFilePath);
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }

            using (var zos = new ZipOutputStream(File.Create(outputFilePath)))
            {
                // SetLevel receives the checked value from 0 to 9, and 0 stores entries without
                // compression.
                zos.SetLevel(compressionLevel);

                byte[] buffer = new byte[4096];
                for (int i = 0; i < validZipFilePaths.Count; i++)
                {
                    string filePath = validZipFilePaths[i];

                    // Entries use file names only, or their paths under rootDir when it is given, so
                    // files of the same name in different folders of a zipped folder stay apart.
                    ZipEntry entry = new ZipEntry(rootDir == null ? Path.GetFileName(filePath) : ZipEntry.CleanName(Path.GetRelativePath(rootDir, filePath)));
                    // Each entry is stamped with the local time of zipping, not with the file's
                    // own time.
                    entry.DateTime = DateTime.Now;
                    zos.PutNextEntry(entry);
                    using (var fs = File.OpenRead(filePath))
                    {
                        int ret;
                        // The last read returns 0, writes nothing and ends the loop.
                        do
                        {
                            ret = fs.Read(buffer, 0, buffer.Length);
                            zos.Write(buffer, 0, ret);
                        } while (ret > 0);
                    }
                }
                // Finish writes the archive's central directory, without which the zip cannot be
                // read.
                zos.Finish();
                zos.Close();
            }

            // Sources are removed only here, after the archive is complete. An exception earlier
            // leaves them in place.
            if (delSource)
            {
                foreach (var filePath in validZipFilePaths)
                {
                    File.Delete(filePath);
                }
            }
        }
        catch (Exception e)
        {
            MTDebug.LogError("[ZipFileHelper] error: " + e.Message + "\r\n" + e.StackTrace);
        }
    }


    public static void ZipDir(string dirPath, string outputPath, int compressionLevel, bool delSource)
    {
        if (String.IsNullOrEmpty(dirPath))
        {
            return;
        }

        if (String.IsNullOrEmpty(outputPath))
        {
            // For example, "data/logs" is zipped to "data/logs.zip", next to the folder.
            outputPath = dirPath + ".zip";
        }

        // ZipFiles catches its own errors and deletes sources only on success, so the directory
        // is deleted only when no files remain in it.
        ZipFiles(Directory.GetFiles(dirPath, "*", SearchOption.AllDirectories), outputPath, compressionLevel, delSource, dirPath);
        if (delSource)
        {
            try
            {
                // The folder is removed only when zipping deleted every file in it. Empty
                // subfolders do not prevent the removal.
                if (Directory.GetFiles(dirPath, "*", SearchOption.AllDirectories).Length == 0)
                {
                    Directory.Delete(dirPath, true);
                }
            }
            catch (Exception e)
            {
                MTDebug.LogError("[ZipFileHelper]ZipDir: error: " + e.Message + "\r\n" + e.StackTrace);
            }
        }
    }

    public static void ZipFile(string filePath, string outputDir, int compressionLevel, bool delSource)
    {
        string outputFilePath;
        if (String.IsNullOrEmpty(outputDir))
        {
            // For example, "a/user.db" becomes "a/user.db.zip", and with outputDir "out" it
            // becomes "out/user.db.zip".
            outputFilePath = filePath + ".zip";
        }
        else
        {
            outputFilePath = Path.Combine(outputDir, Path.GetFileName(filePath) + ".zip");
        }

        ZipFiles(new string[] { filePath }, outputFilePath, compressionLevel, delSource);
    }

    /// <summary>
    /// Produces one archive per file, each made through ZipFile.
    /// </summary>
    public static void ZipSeparateByFiles(string[] filePaths, string outputDir, int compressionLevel, bool delSource)
    {
        foreach (var filePath in filePaths)
        {
            ZipFile(filePath, outputDir, compressionLevel, delSource);
        }
    }

    public static void ZipSeparateByDir(string dirPath, string outputDir, int compressionLevel, bool delSource)
    {
        // Files in subfolders are included too, each in its own archive in outputDir.
        ZipSeparateByFiles(Directory.GetFiles(dirPath, "*", SearchOption.AllDirectories), outputDir, compressionLevel, delSource);
    }

    /// <summary>
    /// 解压文件
    /// </summary>
    /// <param name="zipFilePath">Zip file path.</param>
    /// <param name="outputPath">Output path.</param>
    /// <param name="delSource">If set to <c>true</c> del source.</param>
	public static bool ExtractZip(string zipFilePath, string outputPath, bool delSource)
    {
        if (String.IsNullOrEmpty(zipFilePath))
        {
            return false;
        }
        try
        {
            if (!File.Exists(zipFilePath))
            {
                MTDebug.LogErrorFormat("[ZipFileHelper]ExtractZip: {0} is not exists.", zipFilePath);
                return false;
            }

            if (String.IsNullOrEmpty(outputPath))
            {
                // Defaults to the archive's own folder.
                outputPath = Path.GetDirectoryName(zipFilePath); ;
            }
            if (!Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }

            using (var stream = new ZipInputStream(File.OpenRead(zipFilePath)))
            {
                ZipEntry theEntry;
                while ((theEntry = stream.GetNextEntry()) != null)
                {
                    // Folder structure is dropped, so each file lands directly in outputPath under
                    // its file name. Directory entries end in a separator, give an empty name and
                    // are skipped.
                    string fName = Path.GetFileName(theEntry.Name);
                    if (fName != String.Empty)
                    {
                        using (FileStream streamWriter = File.Create(Path.Combine(outputPath, fName)))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // Read on a ZipInputStream returns the current entry's data and
                                // returns 0 at the end of that entry.
                                size = stream.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (delSource)
            {
                // The archive is deleted only after every entry has been written.
                File.Delete(zipFilePath);
            }
            return true;
        }
        catch (Exception e)
        {
            MTDebug.LogError("[ZipFileHelper]ExtractZip: error: " + e.Message + "\r\n" + e.StackTrace);
            // Returns false for a missing input or any error, and true only after the whole
            // archive has been read.
            return false;
        }
    }
}
