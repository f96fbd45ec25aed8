using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public static class PlatformPath {

    /// <summary>
    /// Provides a measuring platform for the files 
    /// determined where should they be 
    /// Note: This is neccesary for mobiles 
    /// </summary>
    static string persistentDataPath = null;
    /// <summary>
    /// Same as persistentData for platform
    /// it can be seen as an indication of place
    /// </summary>
    static string dataPath = null;
    /// <summary>
    /// Root of the entire system software
    /// </summary>
    static string rootPath = null;



    #region NEWPATH 




    static PlatformPath() 
    {

    }


    /// <summary>
    /// Gets the path combination involved with game data
    /// example: .../MyApp/Data
    /// </summary>
    /// <returns>The game data path.</returns>
    public static string GetGameDataPath() {

        if(dataPath == null) {
            dataPath = UnityEngine.Application.dataPath;
        }

        return dataPath;
    }


    /// <summary>
    /// Gets the path combination involved with game loaded
    /// example: .../MyApp
    /// </summary>
    /// <returns>The game root path.</returns>
    public static string GetGameRootPath() {
        if(rootPath == null) {
            List<string> parts = Split(UnityEngine.Application.dataPath);
            // Drops the last part, so .../MyApp/Data becomes .../MyApp.
            parts.RemoveAt(parts.Count - 1);

            rootPath = Combine(parts);
        }
        return rootPath;
    }




    /// <summary>
    /// Gets the path which contains all the permanent information
    /// After de specified altering example 
    /// win32: .../AppData/Local/unityapp 
    /// isOSCX: .../data 
    /// isAndroid: data/data/{appname}/files
    /// </summary>
    /// <returns>The persistent path.</returns>
    public static string GetPersistentPath() 
    {

        // The result is cached after the first call, so later changes to company or product name
        // are not picked up.
        if(!string.IsNullOrEmpty(persistentDataPath)) {
            return persistentDataPath;
        }

        /* persistentData is the first specific propose path
        * then changes will be based upon:
        * Android
        * OSCX
        * Windows
        * http://docs.unity3d.com/ScriptReference/Application.html
        */
        string persistent = UnityEngine.Application.persistentDataPath;

        // An empty engine path falls back to LocalApplicationData plus company and product name,
        // built before the rewrite below runs.
        if(persistent.Length == 0) {

            /* Now private application path is searched after the current OS
             * there is a problem since there is a tree for the folder
             * it must be rearanged by the method 
             * AFTER this has been constructed
             */
            //data                       (username)         (company name) (product or unity application)
            persistent = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            if(persistent.Length != 0) {

                //construct the special path before attepting to rearange it
                persistent = Combine(persistent, UnityEngine.Application.companyName, UnityEngine.Application.productName);

            }//if: found folder for LocalApplicationData

            else {
                Debug.LogError("Unable to find local application data path");
            }

        }//if: no persistent path found yet

        //Now that the basic architecture has been constructed
        //use it to get again the PersistentPath
        persistent = MakePersistentPath(persistent, "AppData", "Local", new [] { "LocalLow" });            

        persistentDataPath = persistent;

        return persistentDataPath;
    }//GetPersistentPath




    /// <summary>
    /// Splits the specified pat into the constituent parts
    /// such as folders and files
    /// </summary>
    /// <returns>The split.</returns>
    /// <param name="path">Path.</param>
    public static List<string> Split(string path) 
    {

        List<string> parts = new List<string>();

        // Only an existing file is split off by name; a path to a missing file is treated as a
        // directory and its last part still becomes a list entry.
        if(File.Exists(path)) {
            parts.Insert(0, Path.GetFileName(path));
            path = Path.GetDirectoryName(path);
        }

        DirectoryInfo info = new DirectoryInfo(path);
        // Walks up to the root, so the first entry is the root itself, such as "C:\" or "/".
        while(info != null) {
            parts.Insert(0, info.Name);
            info = info.Parent;
        }

        return parts;
    }//Split


    /// <summary>
    /// Combine the specified path segments to form an absolute path
    /// </summary>
    /// <returns>The combine.</returns>
    /// <param name="pathParts">Path parts.</param>
    public static string Combine(params string[] pathParts) {

        string path = string.Empty;

        if(pathParts.Length > 0) {
            path = pathParts[0];
            for(int i = 1; i < pathParts.Length; i++) {
                path = Path.Combine(path, pathParts[i]);
            }
        }
        return path;
    }//Combine


    /// <summary>
    /// Combines the path parts.
    /// </summary>
    /// <returns>The path parts.</returns>
    /// <param name="pathParts">Path parts.</param>
    public static string Combine(IEnumerable<string> pathParts) {
        IEnumerator<string> enumerator = pathParts.GetEnumerator();

        // No parts yields an empty string instead of throwing.
        if(!enumerator.MoveNext()) {
            return string.Empty;
        }

        string path = enumerator.Current;
        while(enumerator.MoveNext()) {
            // Path.Combine discards the accumulated path when a later part is rooted, so a leading
            // root entry from Split rebuilds an absolute path.
            path = Path.Combine(path, enumerator.Current);
        }
        return path;
    }//Combine


    /// <summary>
    /// Gets the path relative to another path
    /// </summary>
    /// <returns>The relative path.</returns>
    /// <param name="path">Path.</param>
    /// <param name="relativeTo">Relative to.</param>
    public static string GetRelativePath(string path, string relativeTo) {
        List<string> parts1 = Split(path);
        List<string> parts2 = Split(relativeTo);

        if(parts1.Count < 1 || parts2.Count < 1) {
            return string.Empty;
        }

        // Comparison is ordinal and case sensitive, so paths differing only in letter case share
        // no common prefix here.
        while(parts1[0] == parts2[0]) {
            parts1.RemoveAt(0);
            parts2.RemoveAt(0);

            if(parts1.Count < 1 || parts2.Count < 1) {
                break;
            }
        }

        // One ".." per remaining part of relativeTo; for path a/b/c relative to a/x/y the result
        // is ../../b/c.
        while(parts2.Count > 0) {
            parts1.Insert(0, "..");
            parts2.RemoveAt(0);
        }

        return Combine(parts1.ToArray());
    }//GetRelativePath



    /// <summary>
    /// Converts the engine path to a persistent path
    /// On windows the engine uses
    /// C:\Users\{USERNAME}\AppData\LocalLow\{company name}\{product name}\
    /// which is rearranged into
    /// C:\Users\{USERNAME}\AppData\Local\{company name}\{product name}\
    /// </summary>
    /// <returns>The persistent path.</returns>
    /// <param name="enginePath">Engine path.</param>
    /// <param name="basePathPart">Base path part.</param>
    /// <param name="newPathPart">New path part.</param>
    /// <param name="oldPathParts">Old path parts.</param>
    private static string MakePersistentPath(string enginePath, string basePathPart, string newPathPart, params string[] oldPathParts) {
        //SPLIT engine path into parts
        List<string> parts = new List<string>();
        DirectoryInfo info = new DirectoryInfo(enginePath); 

        //LOOP
        while(info != null) {
            parts.Insert(0, info.Name);
            info = info.Parent;
        }

        int index;

        //iterate backwards
        for(index = parts.Count - 2; index >= 0; index--) {
            if(parts[index].Equals(basePathPart) && System.Array.IndexOf(oldPathParts, parts[index + 1]) > -1) {
                break;
            }
        }

        if(index < 0) {
            Debug.Log("Parts not found");
            return enginePath;
        }

        //REMOVE Old parts of the path
        parts.RemoveRange(index + 1, parts.Count - (index + 1));

        //INSERT new parts LIKE
        //.../AppData/Local/[YOUR COMPANY NAME]/[YOUR COMPANY PRODUCT]
        string path = Combine(parts.ToArray());
        // Company and product are appended again because they were cut off with the old tail.
        path = Combine(path, newPathPart, UnityEngine.Application.companyName, UnityEngine.Application.productName);

        return path;

    }//MakePersistentPath





    #endregion


}//PlatformPath
