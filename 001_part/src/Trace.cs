using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Writes events to trace.xml, one line per event with no root element around them.
/// </summary>
public class Trace
{
    private static String nomFic = "trace.xml";

    /// ajoute un event au fichier nomFic composé de 
    /// heure courante, nom et comment
    public static void ajouterEvt(String nom, String comment)
    {
        String ligne = "<event><type>"+nom+"</type><time>";

        DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // The timestamp is in whole UTC seconds since the Unix epoch.
        int time = (int)(DateTime.UtcNow - start).TotalSeconds;
        ligne += time+"</time><comment>" + comment + "</comment></event>\r\n";

        string file = Path.Combine(Application.streamingAssetsPath, nomFic);

        // On WebGL the file is read, the new line is appended, and the whole text is written back
        // through UnityWebRequest; each step runs when the previous request has completed, since a
        // wait would block the only thread the requests run on.
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {

            string fileP = Path.Combine(Application.persistentDataPath, nomFic);

            var request = UnityWebRequest.Get(fileP);
            request.SendWebRequest().completed += lecture =>
            {
                String contenu = request.downloadHandler.text + ligne;
                request.Dispose();
                var ecriture = UnityWebRequest.Put(fileP, contenu);
                ecriture.SendWebRequest().completed += fin => ecriture.Dispose();
            };
        }
        else
        {
            // Other platforms append to the copy in StreamingAssets.
            File.AppendAllText(file, ligne);
        }
    }
}
