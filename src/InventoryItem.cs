/*
 * Holds one inventory entry: an upper-cased name, text fields for note, palette, sprite name and
 * spoken text, and whether the player begins with it. WriteInfoInFile emits it as an
 * <InventoryItem> block of key=value lines. ReadInfoFromFile parses such a block after
 * GalveviaCollection has matched the INVENTORYITEM FileTag line.
 */
using System;
using System.IO;

namespace XnaAnimationCreator
{
  public class InventoryItem : IGalveviaObject
  {
    //====================================
    //VARIABLES PRIVADAS
    //====================================
    private string _name    = "" ;
    private string _nota    = "";
    private bool _playerStartsWithItem = false;
    /// <summary>
    /// Not written by WriteInfoInFile, so it is false again after a save and reload.
    /// </summary>
    private bool _playerHasIt = false;
    private string _textoADecir = "";
    private string _paleta = "";
    private string _nombreSprite = "";
    //====================================
    //DECLARACIONES
    //====================================
    public InventoryItem() { }
    //====================================
    //PROPIEDADES
    //====================================
    public bool PlayerStartsWithItem
    {
      get { return _playerStartsWithItem; }
      set { _playerStartsWithItem = value; }
    }
    public string TextoADecir
    { 
        get { return _textoADecir; } 
        set { _textoADecir = value; } 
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
    //====================================
    //CONSTRUCTORES
    //====================================
    public InventoryItem(string Nombre, string nota, string paleta, string nombreSprite, bool playerStartsWith, string textoADecir)
    {
      // Names are upper-cased so the exact-case lookups in GalveviaCollection and the == tests in
      // InventoryMescla line up with the upper-cased names a mix stores; a null Nombre throws.
      _name = Nombre.ToUpper();
      _nota = nota;
      _paleta = paleta;
      _nombreSprite = nombreSprite;
      _playerStartsWithItem = playerStartsWith;
      _textoADecir = textoADecir;

    }
    //====================================
    //SERIALIZACION
    //====================================
    public void WriteInfoInFile(TextWriter w)
    {
      w.WriteLine("<InventoryItem>");
      w.WriteLine("name=" + _name);
      w.WriteLine("nota=" + _nota);
      w.WriteLine("paleta=" + _paleta);
      w.WriteLine("nombreSprite=" + _nombreSprite);
      // The bool prints as True or False, which ReadInfoFromFile parses after lower-casing.
      w.WriteLine("playerStartsWithItem=" + _playerStartsWithItem);
      w.WriteLine("textoADecir=" + TextoADecir);
      w.WriteLine("</InventoryItem>");

    }
    /// <summary>
    /// Reads key=value lines until the closing tag. Keys are matched in any case; values keep
    /// their case, except the name, which is upper-cased as in the constructor.
    /// </summary>
    public void ReadInfoFromFile(TextReader r)
    {
      string line = "";
      string[] keyValue;
      char[] sep = new char[] { '=' };
      while ((line = r.ReadLine()) != null)
      {
        line = line.Trim();
        if (line.ToUpper() == "</INVENTORYITEM>")
            return;

        // Only the first '=' separates, so a value may contain '='; a line without '=' and with a
        // known key throws on keyValue[1].
        keyValue = line.Split(sep, 2);
        // Unknown keys, and lines such as a blank one whose key is empty, hit no case and are
        // ignored.
        switch (keyValue[0].ToUpper())
        {
           case "NAME":
            _name = keyValue[1].ToUpper();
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
            // Boolean.Parse throws FormatException on a value that is not a boolean word.
            _playerStartsWithItem = Boolean.Parse(keyValue[1].ToLower());
            break;
           case "TEXTOADECIR":
            _textoADecir = keyValue[1];
            break;
        }
      }
    }
    public string Name { get { return _name; } }
    /// <summary>
    /// Not written to the file either, so it starts false after loading.
    /// </summary>
    public bool ShouldBeDeleted { get; set; }
    /// <summary>
    /// GalveviaCollection upper-cases both this tag and each line, so the &lt;InventoryItem&gt;
    /// line written above matches it.
    /// </summary>
    public string FileTag { get { return "INVENTORYITEM"; } }
  }
}
