using System;

namespace net.galvevel
{
    /// <summary>
    /// One row of the friends list. A class, so the list's elements are changed in place;
    /// isUpdates marks the rows SaveFreinds sends.
    /// </summary>
    [Serializable]
    public class FreindStruct
    {
        public int IdPlayer;
        public int IdFreind;
        public int Status;          // > 0: friend
        public int NbLike;
        public string NickName = "";
        public string PictureType = "";
        public string PictureName = "";
        public bool isUpdates;
    }
}
