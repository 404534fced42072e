using System.IO;                // AMELIORATION : v16 - pour manipuler l'image sous forme de bytes !
using System.Collections.Generic;// AMELIORATION : v16 - List<ListPictureServerAsked>
using UnityEngine;
using UnityEngine.UI;           // AMELIORATION : v16 - pour UI.RawImage

namespace net.galvevel
{
    //=================================================================================================================
    /// <summary>
    /// Display a picture (Animal, Weapon, Robot...)
    /// </summary>
    public class PictureManager : MonoBehaviour
    {
        string TypeImage    = "";
        string Filename = "";


        GameObject GO_IMAGE;                // info le GameObject de l'image maintenant qu'elle se fait via le prefab

        // Tableau static car les infos doivent être commune à tous les creatures en train de chargées les images de leurs classes
        static List<ListPictureServerAsked> ListServerAsked = new List<ListPictureServerAsked>();
        bool isDone = false;                // On a fini le download
        float interval=0f;


        void Start()
        {
        }
        void Update()
        {
            // This timer is shared by sending and retrying. A send resets it, so after a request
            // goes out the next display retry waits a full 0.2 s.
            interval += Time.deltaTime;

            if (interval >0.2f)
            {
                // Every instance drains the shared queue, but each call sends at most one request.
                ListServerAsked_Send();
            }

            //EXPLAIN : retente d'afficher une image quand ce n'est pas encore arrivé, toutes les 200ms "jusqu'a" ce que l'image soit chargé et donc sortir de la boucle
            if (interval >0.2f && isDone == false)
            {
                interval = 0f;
                ShowPicture();
            }
        }

        public void SetPicture(string type,string filename)
        {
            GO_IMAGE = gameObject;
            TypeImage   = type;
            Filename    = filename;
            // Clearing isDone restarts the 0.2 s retries in Update for the new picture.
            isDone = false;

            // INFO : v16 - en fait il faut s'occuper de ça ici et pas dans ShowPicture, car ses appels sont varié, notamment juste après l'envoie de l'image par le serveur
            GO_IMAGE.SetActive(true);       // Au cas où l'objet était désactivé,
            try
            {
                ShowPicture();
            }
            catch(System.Exception e)
            {
                Log.w("SetPicture actif=:"+GO_IMAGE.activeSelf.ToString()+" - "+e.ToString(),5);
            }

        }

        public void ShowPicture()
        {
            // Si aucune lvaleur défini
            if (TypeImage == "" || Filename == "")
                return;

            // With no extension, .png is added: type "Animal" and file "Wolf" give
            // DataPath/Animal/Wolf.png, while "Wolf.jpg" is kept as is.
            string PathFilename = Path.Combine(Config.GetDataPath(), TypeImage, Filename);
            if (Path.GetExtension(PathFilename) == "")
                PathFilename += ".png";

            // Si le fichier n'existe pas
            if (File.Exists(PathFilename) == false)
            {
                // Si on est connecté
                if (Network.isConnected())
                {
                    // On met à jour la liste des demande au serveur, si c'est la première fois on ajoute
                    if (ListServerAsked_Contains(TypeImage, Filename) == false)
                        ListServerAsked_Add(TypeImage, Filename, false);
                }
                // Sinon cas 1 : en local on a pas l'image, mais si on ne veut pas sauvegarder le robot, il faut pouvoir générer quand même l'icone...
                else if(TypeImage == "Robot")
                {
                    // Charger la texture depuis les ressources
                    Texture2D texture = Resources.Load<Texture2D>("Auto");
                    Log.w("Robot image Auto.png", 6);

                    if (texture != null)
                    {
                        GO_IMAGE.GetComponent<RawImage>().texture = texture;
                        GO_IMAGE.SetActive(true);
                    }
                    else
                        Log.w("Impossible de charger l'image Auto depuis les ressources !", 5);
                }
            }
            // Chargement de l'image
            else
            {
                byte[] ImageBytes = File.ReadAllBytes(PathFilename);

                if (ImageBytes != null)
                {
                    GO_IMAGE.SetActive(true);
                    // The 2x2 size is only a placeholder, because LoadImage replaces it with the
                    // decoded image's size.
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(ImageBytes);

                    // double sécurité car ça à été problématique.
                    try
                    {
                        GO_IMAGE.GetComponent<RawImage>().texture = texture;
                        // Set only after the texture is assigned, so a failure here keeps the
                        // retries going.
                        isDone = true;             
                    }
                    catch(System.Exception e)
                    {
                        Log.w(e.Message, 5);
                        Log.w(GO_IMAGE.name+"=>"+ProfileManager.GetGameObjectPath(GO_IMAGE) , 5);
                    }

                }
            }
        }

        // AMELIORATION : v16 - on surveille les images à choper (car il peut y avoir des conccurents sur le téléchagement simultannée)
        public void ListServerAsked_Add(string type, string file, bool sendedToServer)
        {
            ListPictureServerAsked InfoServeurAsked = new ListPictureServerAsked();
            InfoServeurAsked.type_file = type;
            InfoServeurAsked.file= file;
            // Every new entry starts unsent and is sent later by ListServerAsked_Send.
            InfoServeurAsked.sendedToServer = false;    // L'envoie vers le serveur est pour plus tard
            // Entries are never removed, so each type and file pair is requested at most once
            // while the program runs, whatever instance asks.
            ListServerAsked.Add(InfoServeurAsked);
        }
        public bool ListServerAsked_Contains(string type,string file)
        {
            foreach (ListPictureServerAsked item in ListServerAsked)
            {
                if (item.type_file == type && item.file == file)
                    return true;
            }
            return false;
        }
        //envoyer demande qui n'ont jamais été envoyé.
        public void ListServerAsked_Send()
        {
            foreach (ListPictureServerAsked item in ListServerAsked)
            {
                if (item.sendedToServer == false)
                {
                    // The entry is marked before sending, so later calls never send it again.
                    item.sendedToServer = true;
                    Log.w(">>> Ask server for " + item.file, 7);
                    Network.SendMsg(new MessageStruct { Dest = "F", CodeMsg = "FAFP", PlayerSender = ProfileManager.player.profile.Id, PlayerTarget = -99, s1 = item.type_file, s2 = item.file });
                    interval = 0f;
                    // Stop after one request, so requests go out one per call.
                    break;
                }
            }
        }
    }






    //-----------------------------------------------------------------------------------------------------------------
    // List des demandes envoyé au serveur, 
    public class ListPictureServerAsked
    {
        public string type_file;
        public string file;

        public bool sendedToServer;       // Info si on a envoyé la demande au serveur ou pas

    }
}
