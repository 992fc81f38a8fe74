using System;

namespace FenriFen
{
    /// <summary>
    /// One recording listed by the unit. Size is in 1024-byte units. Xfer and Delete are the
    /// choices made for it in the recordings dialog.
    /// </summary>
    public class Recording
    {
        public string Name;
        public int Size;
        public bool Xfer;
        public bool Delete;

        public Recording(string name, int size)
        {
            Name = name;
            Size = size;
        }
    }
}
