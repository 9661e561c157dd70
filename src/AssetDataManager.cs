/*
 * Downloads one file per call over HTTP on a background thread. Each call writes the file to a
 * local folder in 1024-byte chunks and, as it goes, publishes the fraction of totalLength received
 * to another controller's progress store. The three public download methods share the same steps
 * and differ only in where progress is written. GetLength can supply totalLength beforehand with a
 * HEAD request. GetInstance shares one lazily created instance, and every download started on it
 * shares the isDone and isStop fields, so Dispose stops all of them at their next chunk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Threading;
using System.Net;

public class AssetDataManager : IDisposable
{

    #region 字段
    /// <summary>
    /// Set false when a download starts and true only when its thread ends with progress at 1 or
    /// more; a stop, a failure or a response shorter than totalLength leaves it false.
    /// </summary>
    public bool isDone { get; private set; }

    /// <summary>
    /// Set only by Dispose and read between chunks by every running download loop; nothing in this
    /// class sets it back to false, so a download started after Dispose stops after its first read.
    /// </summary>
    bool isStop;

    #region 引用
    private static AssetDataManager _instance;
    /// <summary>
    /// Creates the instance on first access and returns the same object afterwards, unless Awake
    /// has replaced it.
    /// </summary>
    public static AssetDataManager GetInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AssetDataManager();
            }
            return _instance;
        }
    }
    #endregion
    #endregion
    #region 生命周期
    /// <summary>
    /// Points the shared field at this object, so GetInstance returns it instead of creating a new
    /// one.
    /// </summary>
    void Awake()
    {
        _instance = this;
    }
    #endregion
    #region 公有
    #region UpdateResVersion2
    /// <summary>
    /// 下载资源包2
    /// </summary>
    /// <param name="serverFilePath">下载路径</param>
    /// <param name="saveFilePath">文件路径</param>
    /// <param name="fileName">文件名</param>
    /// <param name="totalLength">文件总大小</param>
    public void UpdateResVersion2(string serverFilePath, string saveFilePath, string fileName, long totalLength)
    {
        // Returns at once, and the work runs on the thread started at the end. Progress for
        // fileName goes to ResUpdateManager.Instance.allprogress, where 0 marks a failure and a
        // value of 1 or more marks completion.
        isDone = false;
        Thread loopThread = null;//创建线程类对象
        // Starts at 0.01 so the entry exists and is above 0 before the first chunk arrives; in
        // this method 0 is written only on failure.
        float progress = 0.01f;
        ResUpdateManager.Instance.allprogress[fileName] = progress;

        //开启线程
        loopThread = new Thread(new ThreadStart(() =>
        {
            if (!Directory.Exists(saveFilePath))
            {
                Directory.CreateDirectory(saveFilePath);
            }
            // saveFilePath is concatenated directly, so it must end with a path separator; for
            // example "Res/" and "a.ab" give "Res/a.ab", while "Res" would give "Resa.ab".
            string saveName = saveFilePath + fileName;
            // Any earlier copy is deleted, so the stream below opens an empty file, position is 0
            // and the request starts from the first byte.
            if (File.Exists(saveName))
            {
                File.Delete(saveName);
            }
            FileStream fs = new FileStream(saveName, FileMode.OpenOrCreate, FileAccess.Write);
            try
            {
                //文件已下载的位置
                long position = fs.Length;
                // With position at 0, the else branch runs only when totalLength is 0 or less,
                // such as the 0 or -1 that GetLength can return; the file is then left empty and
                // progress is set to 1.
                if (position < totalLength)
                {
                    fs.Seek(position, SeekOrigin.Begin);

                    //文件续传的核心部分，HttpWebRequest
                    HttpWebRequest req = WebRequest.Create(serverFilePath) as HttpWebRequest;
                    // AddRange sends a Range header starting at position, so the server returns
                    // bytes from that offset to the end.
                    req.AddRange((int)position);
                    Stream stream = req.GetResponse().GetResponseStream();
                    byte[] buffer = new byte[1024];
                    // Read returns 0 only at the end of the response stream, which ends the loop;
                    // each pass writes what was read before reading the next chunk.
                    int length = stream.Read(buffer, 0, buffer.Length);
                    while (length > 0)
                    {
                        // Checked once per chunk, so a stop takes effect only after the current
                        // Read returns; the partly written file is kept and progress keeps its
                        // last value below 1.
                        if (isStop)
                        {
                            //主动关闭线程
                            break;
                        }
                        fs.Write(buffer, 0, length);
                        position += length;

                        // The fraction of bytes written so far; for example, 2048 of 8192 bytes
                        // gives 0.25. It reaches 1 only if the response carries at least
                        // totalLength bytes.
                        progress = (float)position / totalLength;
                        ResUpdateManager.Instance.allprogress[fileName] = progress;

                        length = stream.Read(buffer, 0, buffer.Length);
                    }
                    stream.Close();
                    stream.Dispose();
                }
                else
                {
                    progress = 1;
                    ResUpdateManager.Instance.allprogress[fileName] = progress;
                }
            }
            catch (Exception e)
            {
                // A failed request or write ends the caller's wait with 0, as for a file not fetched.
                Debug.Log("下载失败:" + fileName + ";" + e.Message);
                progress = 0;
                ResUpdateManager.Instance.allprogress[fileName] = progress;
            }
            finally
            {
                // The file stream is closed on every path, including a stop or a failure.
                fs.Close();
                fs.Dispose();
            }
            // Only a complete download marks isDone; loopThread was assigned before Start, so the
            // captured variable is set by the time the thread reaches here.
            if (progress >= 1)
            {
                isDone = true;
                if (loopThread != null)
                {
                    //如果线程已经执行完，关闭线程
                    loopThread.Abort();
                }
            }
        }));
        //标记为后台进程
        loopThread.IsBackground = true;
        // As a background thread it does not keep the process alive, so a download still running
        // at exit is cut off.
        loopThread.Start();
    }
    #endregion
    #region UpdateMenuRes
    /// <summary>
    /// 菜单资源更新
    /// </summary>
    /// <param name="serverFilePath">下载路径</param>
    /// <param name="saveFilePath">文件路径</param>
    /// <param name="fileName">文件名</param>
    /// <param name="totalLength">文件总大小</param>
    public void UpdateMenuRes(string serverFilePath, string saveFilePath, string fileName, long totalLength)
    {
        // Same steps as UpdateResVersion2, with progress for fileName written to
        // DownController.Instance.allprogress instead; isDone and isStop are the same fields, so
        // downloads running together share completion and stop state.
        isDone = false;
        Thread loopThread = null;//创建线程类对象
        float progress = 0.01f;
        DownController.Instance.allprogress[fileName] = progress;

        //开启线程
        loopThread = new Thread(new ThreadStart(() =>
        {
            if (!Directory.Exists(saveFilePath))
            {
                Directory.CreateDirectory(saveFilePath);
            }

            string saveName = saveFilePath + fileName;
            if (File.Exists(saveName))
            {
                File.Delete(saveName);
            }
            FileStream fs = new FileStream(saveName, FileMode.OpenOrCreate, FileAccess.Write);
            try
            {
                //文件已下载的位置
                long position = fs.Length;
                if (position < totalLength)
                {
                    fs.Seek(position, SeekOrigin.Begin);

                    //文件续传的核心部分，HttpWebRequest
                    HttpWebRequest req = WebRequest.Create(serverFilePath) as HttpWebRequest;
                    req.AddRange((int)position);
                    Stream stream = req.GetResponse().GetResponseStream();
                    byte[] buffer = new byte[1024];
                    int length = stream.Read(buffer, 0, buffer.Length);
                    while (length > 0)
                    {
                        if (isStop)
                        {
                            //主动关闭线程
                            break;
                        }
                        fs.Write(buffer, 0, length);
                        position += length;

                        // Updated after every chunk; a failure overwrites it with 0 in the catch
                        // below.
                        progress = (float)position / totalLength;
                        DownController.Instance.allprogress[fileName] = progress;

                        length = stream.Read(buffer, 0, buffer.Length);
                    }
                    stream.Close();
                    stream.Dispose();
                }
                else
                {
                    progress = 1;
                    DownController.Instance.allprogress[fileName] = progress;
                }
            }
            catch (Exception e)
            {
                // A failed request or write ends the caller's wait with 0, as for a file not fetched.
                Debug.Log("下载失败:" + fileName + ";" + e.Message);
                progress = 0;
                DownController.Instance.allprogress[fileName] = progress;
            }
            finally
            {
                fs.Close();
                fs.Dispose();
            }
            if (progress >= 1)
            {
                isDone = true;
                if (loopThread != null)
                {
                    //如果线程已经执行完，关闭线程
                    loopThread.Abort();
                }
            }
        }));
        //标记为后台进程
        loopThread.IsBackground = true;
        loopThread.Start();
    }
    #endregion

    #region UpdateBigVersion
    /// <summary>
    /// 大版本下载
    /// </summary>
    /// <param name="serverFilePath">下载路径</param>
    /// <param name="saveFilePath">文件路径</param>
    /// <param name="fileName">文件名</param>
    /// <param name="totalLength">文件总大小</param>
    public void UpdateBigVersion(string serverFilePath, string saveFilePath, string fileName, long totalLength)
    {
        // Same steps again, but progress goes to the single LoadController.LoadInstance.progress
        // value rather than a per-file entry, so calls running at once overwrite each other's
        // value.
        isDone = false;
        Thread loopThread = null;//创建线程类对象
        float progress = 0.01f;
        LoadController.LoadInstance.progress = progress;

        //开启线程
        loopThread = new Thread(new ThreadStart(() =>
        {
            if (!Directory.Exists(saveFilePath))
            {
                Directory.CreateDirectory(saveFilePath);
            }
            string saveName = saveFilePath + fileName;
            if (File.Exists(saveName))
            {
                File.Delete(saveName);
            }
            FileStream fs = new FileStream(saveName, FileMode.OpenOrCreate, FileAccess.Write);
            try
            {
                //文件已下载的位置
                long position = fs.Length;
                if (position < totalLength)
                {
                    // isResDown is raised only when bytes are actually requested, which after the
                    // delete above means totalLength is above 0; the zero-length path skips it.
                    if (!LoadController.LoadInstance.isResDown)
                    {
                        LoadController.LoadInstance.isResDown = true;
                    }
                    fs.Seek(position, SeekOrigin.Begin);

                    //文件续传的核心部分，HttpWebRequest
                    HttpWebRequest req = WebRequest.Create(serverFilePath) as HttpWebRequest;
                    req.AddRange((int)position);
                    Stream stream = req.GetResponse().GetResponseStream();
                    byte[] buffer = new byte[1024];
                    int length = stream.Read(buffer, 0, buffer.Length);
                    while (length > 0)
                    {
                        if (isStop)
                        {
                            //主动关闭线程
                            break;
                        }
                        fs.Write(buffer, 0, length);
                        position += length;

                        progress = (float)position / totalLength;
                        LoadController.LoadInstance.progress = progress;

                        length = stream.Read(buffer, 0, buffer.Length);
                    }
                    stream.Close();
                    stream.Dispose();
                }
                else
                {
                    progress = 1;
                    LoadController.LoadInstance.progress = progress;
                }
            }
            catch (Exception e)
            {
                // A failed request or write reports 0.
                Debug.Log("下载失败:" + fileName + ";" + e.Message);
                progress = 0;
                LoadController.LoadInstance.progress = progress;
            }
            finally
            {
                fs.Close();
                fs.Dispose();
            }
            if (progress >= 1)
            {
                isDone = true;
                if (loopThread != null)
                {
                    loopThread.Abort();
                }
            }
        }));
        //标记为后台进程
        loopThread.IsBackground = true;
        loopThread.Start();
    }
    #endregion
    #endregion

    #region 工具类
    #region UpdateFile
    /// <summary>
    /// Sends a HEAD request with a 3000 ms timeout and returns the Content-Length header.
    /// HttpWebResponse gives -1 when the header is absent, and any exception, including a timeout
    /// or an error status, returns 0. Either value sends the download methods straight to their
    /// progress-1 branch.
    /// </summary>
    public long GetLength(string url)
    {
        try
        {
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            req.Method = "HEAD";
            req.Timeout = 3000;
            using (HttpWebResponse res = req.GetResponse() as HttpWebResponse)
            {
                return res.ContentLength;
            }
        }
        catch
        {
            return 0;
        }
    }
    #endregion
    #region Dispose
    /// <summary>
    /// 结束下载
    /// </summary>
    public void Dispose()
    {
        // Only raises the flag; each download thread closes its own streams after its loop exits.
        isStop = true;
    }
    #endregion
    #endregion
}
