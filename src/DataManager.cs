/*
 * Keeps three integers (a player id, a session count and a high score) as three text lines in
 * data.txt under Unity's persistent data path, and sends one line per finished run to an FTP
 * server. Every getter rereads and parses the file. Every update rereads it, changes one field and
 * rewrites all three lines, so the file must be created through Exists and Init before any of them
 * run. LogRun reads the id and session on the calling thread; a background thread then creates the
 * player's remote CSV with a header if needed and appends the run.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

public class DataManager
{
    private static readonly string filePath = Application.persistentDataPath + "/data.txt";
    private static readonly string tmpFileMapPath = Application.persistentDataPath + "/";
    public static bool Exists()
    {
        return File.Exists(filePath);
    }

    public static void Init()
    {
        StoreData(new StoredData());
    }

    private class StoredData
    {
        /// <summary>
        /// Only the parameterless constructor sets this, to a random value from 0 to int.MaxValue -
        /// 1, because the int overload of Range excludes its maximum.
        /// </summary>
        internal int pID;
        internal int gameSes = 0;
        internal int highSc = 0;

        internal StoredData(int playerId, int gameSession, int highScore)
        {
            pID = playerId;
            gameSes = gameSession;
            highSc = highScore;
        }

        internal StoredData()
        {
            // Session count and high score start at 0 in a fresh record.
            pID = UnityEngine.Random.Range(0, int.MaxValue);
        }
    }

    internal static int getPlayerId()
    {
        return getStoredData().pID;
    }

    internal static int GetGameSession()
    {
        return getStoredData().gameSes;
    }

    internal static void IncrementGameSession()
    {
        var s = getStoredData();
        s.gameSes += 1;
        StoreData(s);
    }

    internal static int GetCurrentHighScore()
    {
        return getStoredData().highSc;
    }

    internal static void StoreHighScore(int currentHighScore)
    {
        var s = getStoredData();
        s.highSc = currentHighScore;
        StoreData(s);
    }


    private static void StoreData(StoredData data)
    {
        // The line order is the file format (id, session, high score), and getStoredData reads the
        // lines back by index.
        string[] lines = {
            data.pID + "",
            data.gameSes + "",
            data.highSc + ""
        };
        System.IO.File.WriteAllLines(filePath, lines);
    }

    private static StoredData getStoredData()
    {
        string[] lines = System.IO.File.ReadAllLines(filePath);
        // Throws if the file is missing, has fewer than three lines, or holds a line that is not
        // an integer.
        return new StoredData(int.Parse(lines[0]), int.Parse(lines[1]), int.Parse(lines[2]));
    }

    internal static void LogRun(int score)
    {
        int pID = getPlayerId();
        int gameSession = GetGameSession();
        // Id and session are read before the thread starts, so the upload uses the values current
        // at the time of the call.
        ThreadStart job = new ThreadStart(() =>
        {
            // A background thread does not keep the process alive, so an upload still running at
            // shutdown can be cut off.
            Thread.CurrentThread.IsBackground = true;
            LogManager.LogRun(pID, gameSession, score);
        });
        new Thread(job).Start();
    }

    internal class LogManager
    {
        private static readonly string ftpAddress = Environment.GetEnvironmentVariable("RUNLOG_FTP_ADDRESS") ?? "ftp://logs.example/NAS_Public/runlogs/";

        private static readonly string username = "<FTP_USERNAME>";
        private static readonly string password = "<FTP_PASSWORD>";

        public static void LogRun(int pID, int gameSession, int score)
        {
            // One record in the same semicolon layout as the header CreateFTPFile writes, for
            // example 42; 3; 1500.
            string logString = pID + "; " + gameSession + "; " + score + "\r\n";
            // The text passes through a temp file named after Time.time, which is read back and
            // deleted after the try, whether or not the upload worked.
            string filename = tmpFileMapPath + Time.time;
            System.IO.File.WriteAllLines(filename, new string[] { logString });
            try
            {
                // The remote file is named after the player id. Any failure in the check, the
                // creation or the append lands in the catch below and is only logged.
                if (!ExistsFTP(pID))
                {
                    Debug.Log("ftp didn't exist yet");
                    CreateFTPFile(pID);
                }
                Debug.Log("now ftp should exist");
                using (StreamReader sourceStream = new StreamReader(filename))
                {
                    byte[] fileContents = System.Text.Encoding.Default.GetBytes(sourceStream.ReadToEnd());

                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpAddress + pID + ".csv");
                    // AppendFile adds to the end of the remote file instead of replacing it.
                    request.Method = WebRequestMethods.Ftp.AppendFile;
                    request.Credentials = new NetworkCredential(username, password);

                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(fileContents, 0, fileContents.Length);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            System.IO.File.Delete(filename);
        }

        private static bool ExistsFTP(int pID)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpAddress + pID + ".csv");
            request.Credentials = new NetworkCredential(username, password);
            request.Method = "SIZE"; // there are other options too, this sees if the file exists, if it does it returns an int of the file size
            try
            {
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                response.Close();
                // Success! file on the server exists, return true
                return true;
            }
            // Only the server's "file unavailable" says that the file is missing; any other error
            // goes to the caller, so that an existing log is never uploaded anew.
            catch (WebException ex) when ((ex.Response as FtpWebResponse)?.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                Debug.LogError(ex);
                return false;
            }
        }

        private static void CreateFTPFile(int pID)
        {
            string header = "pID; gameSession; Score \r\n";
            string filename = tmpFileMapPath + Time.time * 3;
            System.IO.File.WriteAllLines(filename, new string[] { header });

            using (StreamReader sourceStream = new StreamReader(filename))
            {
                byte[] fileContents = System.Text.Encoding.Default.GetBytes(sourceStream.ReadToEnd());

                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpAddress + pID + ".csv");
                // UploadFile writes the header as the whole file.
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(username, password);

                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(fileContents, 0, fileContents.Length);
                }
            }
        }
    }
}
