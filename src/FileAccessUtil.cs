using System.IO;
using UnityEngine;

/// <summary>
/// Redirects input/output to the persistent data folder of the platform
/// </summary>
public class FileAccessUtil {

    public FileAccessUtil() {

    }


    /// <summary>
    /// Write the specified content on the specified file
    /// </summary>
    /// <returns>Always <c>false</c>.</returns>
    /// <param name="filename">Filename.</param>
    /// <param name="content">Content.</param>
    public static bool WriteAllText(string filename, string content) {
        // The flag is never set, so callers always get false even when the write succeeds;
        // failures surface only as exceptions from File.WriteAllText.
        bool success = false;

        File.WriteAllText(
            Path.Combine(GetBasePath(), filename),
            content
        );

        return success;
    }//FileAccessUtilLib



    /// <summary>
    /// Reads the text of the specified file
    /// </summary>
    /// <returns>The text in the file.</returns>
    /// <param name="filename">Filename.</param>
    public static string ReadAllText(string filename) {
        return File.ReadAllText(
            Path.Combine(GetBasePath(), filename)
        );
    }//FileAccessUtilLib


    /// <summary>
    /// Determines if the mentioned file exists
    /// </summary>
    /// <returns><c>true</c> if this file exists, otherwise false</returns>
    /// <param name="filename">Filename.</param>
    public static bool Exists(string filename) {
        return File.Exists(
            Path.Combine(GetBasePath(), filename)
        );
    }//FileAccessUtilLib


    /// <summary>
    /// Move the specified file to the new specified file
    /// </summary>
    /// <param name="originalFile">Original file.</param>
    /// <param name="newFile">New file.</param>
    public static bool Move(string originalFile, string newFile) {
        // File.Move throws if the destination already exists or the source is missing, so the true
        // below is returned only after a completed move.
        File.Move(
            Path.Combine(GetBasePath(), originalFile), 
            Path.Combine(GetBasePath(), newFile));
        
        return true;    //movement operation is considered mandatory
    }//FileAccessUtilLib





    /// <summary>
    /// Gets the persistent path and creates the folder if it does not exist yet
    /// </summary>
    /// <returns>The base path.</returns>
    public static string GetBasePath() {

        // Every call runs the lookup, logs and checks the folder, so callers in a tight loop pay
        // this cost per file operation.
        string retval = PlatformPath.GetPersistentPath();
        Debug.Log("FileAccessUtil -> GetBasePath: Will go with " + retval);


        // Creating the folder here lets WriteAllText and Move succeed on first run, before
        // anything has been saved.
        if (!Directory.Exists(retval)) {
            Directory.CreateDirectory(retval);
        }


        return retval;
    }//FileAccessUtilLib

}//FileAccessUtilLib
