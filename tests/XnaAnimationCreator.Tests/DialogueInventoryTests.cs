/*
 * Drives dialogue scripts through DialogoPlayerClass and checks inventory collections, both this
 * namespace's GalveviaCollection and InventoryItem and the same-named pair in XnaAnimatorCreator,
 * which treat name case differently. Player builds a DialogoClass with speakers ANA and BOB from
 * the script lines. It records each ActualizarDialogo call as "number NAME: words" and each
 * HacerPreguntas call as its question count, so the tests compare what the player reported rather
 * than its internal state.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace XnaAnimationCreator.Tests
{
    public class DialogueInventoryTests
    {
        /// <summary>
        /// Each params string is one script line, given to SetLineas in order.
        /// </summary>
        static DialogoPlayerClass Player(List<string> spoken, List<int> asked, params string[] script)
        {
            DialogoClass dialogo = new DialogoClass();
            dialogo.Personajes.Add("ANA");
            dialogo.Personajes.Add("BOB");
            dialogo.SetLineas(script);
            DialogoPlayerClass player = new DialogoPlayerClass();
            player.Dialogo = dialogo;
            player.ActualizarDialogo += (num, nombre, lineas) => spoken.Add(num + " " + nombre + ": " + string.Join(" ", lineas));
            player.HacerPreguntas += (preguntas, comandos) => asked.Add(preguntas.Count);
            return player;
        }

        [Fact]
        public void EachSpeakerIsReportedUnderItsOwnName()
        {
            List<string> spoken = new List<string>();
            // The script names speakers as "Ana" and "Bob", but the expected reports use the
            // upper-case ANA and BOB, and each IrAProximaLinea call is expected to report exactly
            // one spoken line.
            DialogoPlayerClass player = Player(spoken, new List<int>(), "@> Ana", "Hola", "@> Bob", "Que tal");

            player.IrAProximaLinea(false);
            player.IrAProximaLinea(false);

            Assert.Equal(new[] { "1 ANA: Hola", "2 BOB: Que tal" }, spoken);
        }

        [Fact]
        public void APendingQuestionIsAskedAgainWithoutRunningOn()
        {
            List<int> asked = new List<int>();
            // There are two question blocks, the first with two answers and the second with one.
            // Advancing twice without answering is expected to ask the first question both times,
            // so the count 1 of the second block never appears.
            DialogoPlayerClass player = Player(new List<string>(), asked, "@Question", "@? Si", "@? No", "@EndQuestion", "@Question", "@? Otra", "@EndQuestion");

            player.IrAProximaLinea(false);
            player.IrAProximaLinea(false);

            Assert.Equal(new[] { 2, 2 }, asked);
        }

        [Fact]
        public void AnAnswerWithNoJumpGoesOnFromTheLineAfterTheQuestion()
        {
            List<string> spoken = new List<string>();
            DialogoPlayerClass player = Player(spoken, new List<int>(), "@Question", "@? Si", "@? No", "@EndQuestion", "@> Bob", "Adios");

            player.IrAProximaLinea(false);
            // After answer 1, which has no jump, the test expects the next advance to report only
            // "Adios": the "@> Bob" line itself produces no report.
            player.EligioRespuestaNumero(1);
            player.IrAProximaLinea(false);

            Assert.Single(spoken);
            Assert.EndsWith(": Adios", spoken[0]);
        }

        [Fact]
        public void RenamingAShortLabelChangesOnlyThatLabelAndItsJumps()
        {
            DialogoClass dialogo = new DialogoClass();
            dialogo.SetLineas(new[] { "@LABEL AB", "@> Ana", "Hola", "@LABEL AB2", "@GOTO AB2", "@GOTO AB" });

            // The lower-case arguments must still match AB. The expected script shows AB2 and its
            // GOTO unchanged, so only whole-label matches are renamed. The return value is
            // expected to be the empty string.
            Assert.Equal("", dialogo.ReplaceLabel("ab", "cd"));

            Assert.Equal(new[] { "@LABEL CD", "@> Ana", "Hola", "@LABEL AB2", "@GOTO AB2", "@GOTO CD" }, dialogo.Scripts);
        }

        [Fact]
        public void AddingTheSameItemTwiceKeepsOneEntry()
        {
            GalveviaCollection<InventoryItem> items = new GalveviaCollection<InventoryItem>();
            InventoryItem llave = new InventoryItem("Llave", "", "", "", false, "");

            // The same instance added twice is expected to leave one entry.
            items.Add(llave);
            items.Add(llave);

            Assert.Equal(1, items.Count);
        }

        [Fact]
        public void AddingANewNameAndRemovingByNameRaiseTheirEvents()
        {
            List<string> events = new List<string>();
            GalveviaCollection<InventoryItem> items = new GalveviaCollection<InventoryItem>();
            items.OnItemAdded += i => events.Add("+" + i.Name);
            items.OnItemRemoved += i => events.Add("-" + i.Name);
            // In the XnaAnimatorCreator copy, the events report the name as it was given
            // ("Cuerda"). This namespace's copy reports it in upper case ("LLAVE"). Remove by a
            // lower-case name works in both.
            XnaAnimatorCreator.GalveviaCollection<XnaAnimatorCreator.InventoryItem> other = new XnaAnimatorCreator.GalveviaCollection<XnaAnimatorCreator.InventoryItem>();
            other.OnItemAdded += i => events.Add("+" + i.Name);
            other.OnItemRemoved += i => events.Add("-" + i.Name);

            items.Add(new InventoryItem("Llave", "", "", "", false, ""));
            items.Remove("llave");
            other.Add(new XnaAnimatorCreator.InventoryItem("Cuerda", "", "", "", false));
            other.Remove("cuerda");

            Assert.Equal(new[] { "+LLAVE", "-LLAVE", "+Cuerda", "-Cuerda" }, events);
        }

        [Fact]
        public void AddingANameInOtherCaseReplacesTheEntry()
        {
            XnaAnimatorCreator.GalveviaCollection<XnaAnimatorCreator.InventoryItem> items = new XnaAnimatorCreator.GalveviaCollection<XnaAnimatorCreator.InventoryItem>();
            items.Add(new XnaAnimatorCreator.InventoryItem("DOOR", "", "", "", false));
            // The second Add uses the same name in other case and is expected to replace the
            // first, so Nota is "nueva" and the lower-case lookup finds it.
            items.Add(new XnaAnimatorCreator.InventoryItem("Door", "nueva", "", "", false));

            Assert.Equal(1, items.Count);
            Assert.Equal("nueva", items["door"].Nota);
        }

        [Fact]
        public void ASavedItemLoadsBackWithItsCase()
        {
            GalveviaCollection<InventoryItem> items = new GalveviaCollection<InventoryItem>();
            items.Add(new InventoryItem("Llave", "Una llave vieja", "Objetos", "llaveDorada", true, "Es una Llave"));
            StringWriter w = new StringWriter();
            // The same tag string must be passed to both WriteInfoInFile and ReadInfoFromFile.
            // Reading goes into the collection that already holds the item, and the values are
            // expected unchanged.
            items.WriteInfoInFile(w, "INVENTORYITEMSCOLLECTION");
            items.ReadInfoFromFile(new StringReader(w.ToString()), "INVENTORYITEMSCOLLECTION");

            InventoryItem item = items["LLAVE"];
            Assert.Equal(new[] { "Una llave vieja", "Objetos", "llaveDorada", "Es una Llave" }, new[] { item.Nota, item.Paleta, item.NombreSprite, item.TextoADecir });
        }

        [Fact]
        public void ASavedItemOfTheOtherCopyLoadsBackWithItsCase()
        {
            XnaAnimatorCreator.GalveviaCollection<XnaAnimatorCreator.InventoryItem> items = new XnaAnimatorCreator.GalveviaCollection<XnaAnimatorCreator.InventoryItem>();
            items.Add(new XnaAnimatorCreator.InventoryItem("Llave", "Una llave vieja", "Objetos", "llaveDorada", true));
            StringWriter w = new StringWriter();
            items.WriteInfoInFile(w, "ITEMS");
            items.ReadInfoFromFile(new StringReader(w.ToString()), "ITEMS");

            // This copy is read by position, and Name is expected to keep its mixed case "Llave".
            XnaAnimatorCreator.InventoryItem item = items[0];
            Assert.Equal(new[] { "Llave", "Una llave vieja", "Objetos", "llaveDorada" }, new[] { item.Name, item.Nota, item.Paleta, item.NombreSprite });
        }
    }
}
