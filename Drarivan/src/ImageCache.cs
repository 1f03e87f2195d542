/*
 * Maps image URLs to file paths under Unity's temporary cache folder, and reads and writes cached
 * bytes there. An http or https URL keeps only its path segments, so the host and query string are
 * dropped. Any other string is taken as a local path. writeCache writes a temporary file first and
 * moves it into place only when no file exists at the target.
 */
using UnityEngine;
using System;
using System.IO;

public static class ImageCache
{
    public static readonly string CACHE_PATH = Application.temporaryCachePath;

    public static string URLToFileUrl(string url)
    {
        Uri uri = new Uri(url);
        return string.Format("file://{0}/{1}", CACHE_PATH, string.Join("", uri.Segments));
    }

    public static string URLToFilePath(string url)
    {

        if (url.StartsWith("http"))
        {
            Uri uri = new Uri(url);
            return CACHE_PATH + string.Join("", uri.Segments);
        }
        
        return url.Replace("file://", "");
    }

    /// <summary>
    /// check imageCache
    /// </summary>
    public static bool URLisCached(string URL)
    {
        string fileURL = URLToFilePath(URL);
        if (File.Exists(fileURL))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// read the cached bytes of an image
    /// </summary>
    public static byte[] GetCachedData(string url)
    {
        string memoryPath = URLToFilePath(url);

        if (File.Exists(memoryPath))
        {
            return File.ReadAllBytes(memoryPath);
        }
        

        return null;
    }

    public static void writeCache(string url, byte[] bytes, Action action)
    {
        // An empty array writes nothing.
        if (bytes.Length <= 0)
            return;

        string memoryPath = URLToFilePath(url);

        Uri uri = new Uri(memoryPath);

        // create file directory
        string dirPath = string.Empty;
        // Stops before the last segment, the file name, and builds each parent folder level by
        // level.
        for (int i = 0; i < uri.Segments.Length - 1; i++)
        {
            dirPath += uri.Segments[i];
            if(!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
                Debug.LogWarning("Create Directory:" + dirPath);
            }
        }

        // temporary file name from the current time and random numbers
        string tempFileName = Convert.ToString((Time.time * 1000)) + "_" + UnityEngine.Random.Range(0, 1000) + "_" + UnityEngine.Random.Range(0, 1000);
        string tempFilePath = CACHE_PATH + "/" + tempFileName;
        File.WriteAllBytes(tempFilePath, bytes);

        Debug.Log("moving path from " + tempFilePath);
        Debug.Log("to path " + memoryPath);

        // A file already at the target is kept, and the new temporary copy is discarded.
        if (!File.Exists(memoryPath))
        {
            File.Move(tempFilePath, memoryPath);    // move file
        }
        else
        {
            File.Delete(tempFilePath);  //already exist
        }
    }
}
