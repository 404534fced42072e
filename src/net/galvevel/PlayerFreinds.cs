/*
 * Keeps one process-wide list of friend entries (id, status, like count) that all the static
 * methods share. An id that is not yet listed is added by SetFreindStatus or SetFreindLike, up to
 * 30 entries. The list is saved and restored as flat "*"-separated triples.
 */
using System;
using System.Collections.Generic;


namespace net.galvevel
{
    public class PlayerFreinds
    {
        public int IdFreind;
        public int FreindStatus;
        public int NBLike;
        public static List<PlayerFreinds> ListFreinds = new List<PlayerFreinds>();

        public static string ListFreindsToString()
        {
            string sRes = "";
            string Del1 = "*";
            foreach (PlayerFreinds pf in ListFreinds)
            {
                // Each entry adds three fields, each followed by "*". Id 5 with status 1 and 3
                // likes gives "5*1*3*".
                sRes += pf.IdFreind.ToString() + Del1 + pf.FreindStatus.ToString() + Del1 + pf.NBLike.ToString() + Del1;
            }
            return sRes;
        }

        public static void StringToListFreinds( string s)
        {
            string[] sa = s.Split("*", StringSplitOptions.None);
            // The list is cleared before parsing, so the string replaces the list instead of
            // merging into it.
            ListFreinds.Clear();
            int i = 0;
            // The trailing "*" leaves one empty piece. "5*1*3*" splits into four pieces, so only i
            // = 0 passes this test and the empty piece is ignored.
            while (i+2<sa.Length)
            {
                PlayerFreinds pf = new PlayerFreinds();
                pf.IdFreind = int.Parse(sa[i]);
                pf.FreindStatus = int.Parse(sa[i + 1]);
                pf.NBLike = int.Parse(sa[i + 2]);
            ListFreinds.Add(pf);
                i += 3;
            }
        }

       
        public static void SetFreindStatus(int IdFreind)
        {
            if (IdFreind <= 0)  return;
            for (int j = 0 ; j< ListFreinds.Count; j++)
            {
                if(ListFreinds[j].IdFreind  == IdFreind)
                {
                    // Any nonzero status becomes 0, so repeated calls alternate between 0 and 1.
                    if(ListFreinds[j].FreindStatus == 0)
                        ListFreinds[j].FreindStatus  = 1; 
                    else
                        ListFreinds[j].FreindStatus  = 0;
                    return; 
                }
            }
            // Unknown ids are added only while the list has fewer than 30 entries. At 30 the call
            // does nothing.
            if(ListFreinds.Count >= 30) return;
            PlayerFreinds pf = new PlayerFreinds();
            pf.IdFreind = IdFreind;
            pf.FreindStatus = 1;
            pf.NBLike =1;
            ListFreinds.Add(pf);
        }

        public static void SetFreindLike(int IdFreind,int nb)
        {
            if (IdFreind <= 0)  return;
            for (int j = 0 ; j< ListFreinds.Count; j++)
            {
                if(ListFreinds[j].IdFreind  == IdFreind)
                {
                      ListFreinds[j].NBLike += nb; 
                    return; 
                }
            }
            if(ListFreinds.Count >= 30) return;
            PlayerFreinds pf = new PlayerFreinds();
            pf.IdFreind = IdFreind;
            pf.FreindStatus = 0;
            pf.NBLike = nb;
            ListFreinds.Add(pf);
        }

        public static int GetFreindLikes(int IdFreind)
        {
            for (int j = 0 ; j< ListFreinds.Count; j++)
            {
                if(ListFreinds[j].IdFreind  == IdFreind)
                {
                    // Status and likes are packed as status*100 + likes, so status 1 with 7 likes
                    // gives 107.
                    return ListFreinds[j].FreindStatus*100 + ListFreinds[j].NBLike; 
                }
            }
            return 0;
        }

        public static int GetFreindStatus(int IdFreind)
        {
            for (int j = 0 ; j< ListFreinds.Count; j++)
            {
                if(ListFreinds[j].IdFreind  == IdFreind)
                {
                    return ListFreinds[j].FreindStatus; 
                    
                }
            }
            // An unknown id also yields 0, the same value as a listed friend with status 0.
            return 0;
        }
    }
}
