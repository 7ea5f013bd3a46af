/*
 * Describes one inventory item and saves it as key=value lines between InventoryItem tags.
 * GalveviaCollection recognises the opening tag by comparing against FileTag, then hands the
 * reader to ReadInfoFromFile, which reads lines until the closing tag. PlayerHasIt and
 * ShouldBeDeleted are neither written nor read, so they keep their defaults after loading.
 */
using System;
using System.IO;

namespace XnaAnimatorCreator
{
    public class InventoryItem : IGalveviaObject
    {
        private bool _playerStartsWithItem = false;
        private bool _playerHasIt = false;
        private string _name = "";
        private string _nota = "";
        private string _paleta="";
        private string _nombreSprite = "";

        /// <summary>
        /// The parameterless constructor satisfies GalveviaCollection's new() constraint, which it
        /// uses to create each item before reading.
        /// </summary>
        public InventoryItem() { }

        public bool PlayerStartsWithItem
        {
            get { return _playerStartsWithItem; }
            set { _playerStartsWithItem = value; }
        }

        public string Nota
        {
            get { return _nota; }
            set { _nota = value; }
        }

        public string Paleta
        {
            get { return _paleta; }
            set { _paleta = value; }
        }

        public string NombreSprite
        {
            get { return _nombreSprite; }
            set { _nombreSprite = value; }
        }

        public bool PlayerHasIt
        {
            get { return _playerHasIt; }
            set { _playerHasIt = value; }
        }

        public InventoryItem(string Nombre, string nota, string paleta, string nombreSprite, bool playerStartsWith)
        {
            _name = Nombre;
            _nota = nota;
            _paleta = paleta;
            _nombreSprite = nombreSprite;
            _playerStartsWithItem = playerStartsWith;
        }

        /// <summary>
        /// Values are written raw, one per line; bool.ToString gives "True" or "False", which the
        /// reader accepts.
        /// </summary>
        public void WriteInfoInFile(TextWriter w)
        {
            w.WriteLine("<InventoryItem>");

            w.WriteLine("name=" + _name);
            w.WriteLine("nota=" + _nota);
            w.WriteLine("paleta=" + _paleta);
            w.WriteLine("nombreSprite=" + _nombreSprite);
            w.WriteLine("playerStartsWithItem=" + _playerStartsWithItem);

            w.WriteLine("</InventoryItem>");
        }
        /// <summary>
        /// lee la informacion del elemento en el archivo
        /// </summary>
        public void ReadInfoFromFile(TextReader r)
        {
            string linea = "";
            string[] keyValue;
            char[] sep = new char[] { '=' };

            while ((linea = r.ReadLine()) != null)
            {
                // Only the key is matched in any case; values come back as they were written.
                linea = linea.Trim();
                // The closing tag matches in any case. If the stream ends first, the loop exits
                // and keeps whatever fields were read.
                if (linea.ToUpper() == "</INVENTORYITEM>")
                {
                    return;
                }
                else
                {
                    // Only the first '=' separates, so a value may contain '='. A known key with no
                    // '=' throws when keyValue[1] is read. Unknown keys are ignored.
                    keyValue = linea.Split(sep, 2);
                    switch (keyValue[0].ToUpper())
                    {
                        case "NAME":
                            _name = keyValue[1];
                            break;
                        case "NOTA":
                            _nota = keyValue[1];
                            break;
                        case "PALETA":
                            _paleta = keyValue[1];
                            break;
                        case "NOMBRESPRITE":
                            _nombreSprite = keyValue[1];
                            break;
                        case "PLAYERSTARTSWITHITEM":
                            _playerStartsWithItem = bool.Parse(keyValue[1].ToLower());
                            break;
                    }
                }
            }
        }

        #region IGalveviaObject Members

        /// <summary>
        /// Read-only; set only by the constructor or by loading. GalveviaCollection uses it,
        /// ignoring case, to replace, find and remove items.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        public bool ShouldBeDeleted { get; set; }

        /// <summary>
        /// Returned in upper case because GalveviaCollection upper-cases each line before comparing
        /// it with "&lt;" + FileTag + "&gt;".
        /// </summary>
        public string FileTag
        {
            get { return "INVENTORYITEM"; }
        }

        #endregion
    }
}
