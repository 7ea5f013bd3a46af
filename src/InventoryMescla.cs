/*
 * Describes a combination recipe: two inventory items, named in upper case, produce a third. A
 * flag per input says whether that input is used up, and a text is shown. The constructor rejects
 * empty, identical or self-producing names and builds Name from the sorted pair, which
 * GalveviaCollection uses as its key. EsItemPadre and EsItemHijo test an InventoryItem against the
 * inputs and the output by exact name, and reading a <InventoryMescla> block sets the names
 * through the upper-casing properties.
 */
using System;
using System.IO;

namespace XnaAnimationCreator
{
    public class InventoryMescla : IGalveviaObject
    {
        //Una mescla combina dos Inventory Items para hacer un tercero
        //Indicando si al mezclarse los primeros deben desaparecer.
        //====================================
        //VARIABLES
        //====================================
        private string _nombreItem1 = "";
        private string _nombreItem2 = "";
        private string _nombreItemOut = "";
        private bool _item1SePierde = false;
        private bool _item2SePierde = false;
        //--------------------
        private string _textoADecir = "";

        private string _name = "";

        //=====================================
        //PROPIEDADES
        //=====================================
        public string NombreItem1 { get { return _nombreItem1; } set { _nombreItem1 = value.ToUpper() ; } }
        public bool Item1SePierde { get { return _item1SePierde; } set { _item1SePierde = value; } }
        /// <summary>
        /// These name setters upper-case but neither trim nor rebuild _name, so a mix filled in
        /// through the properties keeps the Name it already had; a null value throws.
        /// </summary>
        public string NombreItem2 { get { return _nombreItem2; } set { _nombreItem2 = value.ToUpper(); } }
        public bool Item2SePierde { get { return _item2SePierde; } set { _item2SePierde = value; } }
        public string NombreItemOut { get { return _nombreItemOut; } set { _nombreItemOut = value.ToUpper(); } }
        public string TextoADecir
        {
            get { return _textoADecir; }
            set { _textoADecir = value; }
        }
        //=====================================
        //CONSTRUCTORES
        //=====================================
        public InventoryMescla() { _name = ""; }
        public InventoryMescla(string nombreI1, bool sePierde1, string nombreI2, bool sePierde2, string nombreOut, string textoADecir)
        {
            // Example: " rope " becomes ROPE; with nombreI2 "hook" the key built below is
            // HOOK+ROPE whichever order the two are given in.
            _nombreItem1 = nombreI1.Trim().ToUpper();
            _nombreItem2 = nombreI2.Trim().ToUpper();
            _nombreItemOut = nombreOut.Trim().ToUpper();
            // Trimming comes before the empty check, so a name made only of spaces counts as
            // empty.
            if (_nombreItem1 == "" || _nombreItem2 == "" || _nombreItemOut == "")
                throw new Exception("Ningono de los items padre como los hijos deben estar bacios");
            // Compared after upper-casing, so "Rope" and "ROPE" are rejected as the same item.
            if (_nombreItem1 == _nombreItem2)
                throw new Exception("LOS ITEMS A COMBINAR DEBEN SER DIFERENTES");
            if (_nombreItem1 == _nombreItemOut || _nombreItem2 == _nombreItemOut)
                throw new Exception("EL ITEM GENERADO DEBE SER DISTINTO QUE CULQUIERA DE LOS ITEM PADRES");
            // The name uses the order-independent pair, so A+B and B+A get the same key and a
            // collection keeps one mix per pair; it uses the trimmed, upper-cased names.
            if (String.Compare(_nombreItem1, _nombreItem2) < 0)
                _name = _nombreItem1 + "+" + _nombreItem2;
            else
                _name = _nombreItem2 + "+" + _nombreItem1;
            _item1SePierde = sePierde1;
            _item2SePierde = sePierde2;
            _textoADecir = textoADecir;
        }
        //======================================
        //METODOS PUBLICOS
        //======================================
        public bool EsItemPadre(InventoryItem inv) 
        { if (inv.Name == _nombreItem1 || inv.Name == _nombreItem2) return true; return false; }
        /// <summary>
        /// Both tests compare with ==, so they rely on the InventoryItem name and the stored names
        /// both being upper-case; a null inv throws.
        /// </summary>
        public bool EsItemHijo(InventoryItem inv)
        { if (inv.Name == _nombreItemOut) return true; return false; }
        //======================================
        //SERIALIZACIOn
        //======================================
        public string Name { get { return _name.ToUpper().Trim(); } }
        public bool ShouldBeDeleted { get; set; }
        public string FileTag { get { return "INVENTORYMESCLA"; } }
        public void WriteInfoInFile(TextWriter w)
        {
            w.WriteLine("<InventoryMescla>");
            // The raw _name is written; the Name getter trims and upper-cases it when read.
            w.WriteLine("name=" + _name);
            w.WriteLine("textoADecir=" + _textoADecir);
            w.WriteLine("nombreItem1=" + _nombreItem1);
            w.WriteLine("item1SePierde=" + _item1SePierde);
            w.WriteLine("nombreItem2=" + _nombreItem2);
            w.WriteLine("item2SePierde=" + _item2SePierde);
            w.WriteLine("nombreItemOut=" + _nombreItemOut);
            // textoADecir is written a second time; ReadInfoFromFile just assigns the same value
            // again.
            w.WriteLine("textoADecir=" + TextoADecir);
            w.WriteLine("</InventoryMescla>");

        }
        /// <summary>
        /// Only the key is trimmed, so values keep any spaces after '='. The constructor's checks
        /// and name sorting do not run here, so the values stand as read, and Boolean.Parse throws
        /// on a malformed flag.
        /// </summary>
        public void ReadInfoFromFile(TextReader r)
        {
            string line = "";
            string[] keyValue;
            char[] sep = new char[] { '=' };
            while ((line = r.ReadLine()) != null)  
            {
                if (line.ToUpper().Trim() == "</INVENTORYMESCLA>")
                    return;

                keyValue = line.Split(sep, 2);
                switch (keyValue[0].Trim().ToUpper())
                {
                    case "NAME":
                        // The name is taken as written, so it stays the sorted pair of the saved
                        // mix; the Name getter trims it.
                        _name = keyValue[1].ToUpper();
                        break;
                    case "TEXTOADECIR":
                        TextoADecir = keyValue[1];
                        break;
                    case "NOMBREITEM1":
                        NombreItem1 = keyValue[1];
                        break;
                    case "ITEM1SEPIERDE":
                        Item1SePierde = Boolean.Parse(keyValue[1]);
                        break;
                    case "NOMBREITEM2":
                        NombreItem2 = keyValue[1];
                        break;
                    case "ITEM2SEPIERDE":
                        Item2SePierde = Boolean.Parse(keyValue[1]);
                        break;
                    case "NOMBREITEMOUT":
                        NombreItemOut = keyValue[1];
                        break;
                }
            }

        }
    }
}
