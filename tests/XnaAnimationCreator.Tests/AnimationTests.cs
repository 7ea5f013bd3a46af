/*
 * Checks that text in the data files' tag format is read into sequences, keyframes and sprite
 * palettes, and that what the writers save reads back the same. AnimationTests works on plain
 * objects and a temp file. AnimationPlayerTests needs GameHost's running game, so it builds
 * players and reads palettes inside GameHost.Do, on the game's thread, and the Game collection
 * keeps it from running alongside other game tests. Moving is the shared input: a sequence MOVE
 * with one line L, which each test steps through or reads back.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using XnaAnimationCreator;
using Xunit;

namespace XnaAnimationCreator.Tests
{
    /// <summary>Sequences, keyframes and sprite animations read from the same text the data files use.</summary>
    public class AnimationTests
    {
        // One line that moves from X 10 to X 20 over two keyframes of two frames each.
        internal const string Moving =
            "<CHARACTER>\n<SECUENCIADEANIMACION>\nNombreDeEstaSecuenciaDeAnimacion=MOVE\n" +
            "<KEYFRAME>\nKeyFrameLabel=START\nFramesEntreKeyFrames=2\n<LINEA>\nnombreDeEstaLinea=L\nInicioX=10\nInicioY=0\nDistancia=10\n</LINEA>\n</KEYFRAME>\n" +
            "<KEYFRAME>\nKeyFrameLabel=END\nFramesEntreKeyFrames=2\n<LINEA>\nnombreDeEstaLinea=L\nInicioX=20\nInicioY=0\nDistancia=10\n</LINEA>\n</KEYFRAME>\n" +
            "</SECUENCIADEANIMACION>\n</CHARACTER>\n";

        /// <summary>
        /// Wraps the text as a UTF-8 stream, so the ReadInfoFromFile methods can read it without a
        /// file.
        /// </summary>
        internal static StreamReader Reader(string text)
        {
            return new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>What write saves, to be read back.</summary>
        internal static StreamReader Saved(Action<StreamWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter w = new StreamWriter(stream);
            write(w);
            // StreamWriter buffers its output, so without Flush the stream could still be empty.
            // Resetting Position makes the reader start at the first byte that was written.
            w.Flush();
            stream.Position = 0;
            return new StreamReader(stream);
        }

        /// <summary>
        /// Moving has START at X 10 and END at X 20, two frames each, giving precalculated frames 0
        /// to 3. The test expects frame 1 to be halfway (15), frame 2 to reach 20, and frame 3,
        /// inside END's own span, to stay at 20.
        /// </summary>
        [Fact]
        public void FramesInTheLastKeyframesSpanHoldItsPose()
        {
            CharacterInfoClass info = new CharacterInfoClass();
            info.ReadInfoFromFile(Reader(Moving));
            // _cuadrosPreCalculados is only read after this call, which the assertions below
            // depend on.
            info.PrecalcularFrames();

            KeyFrameClass[] frames = info["MOVE"]._cuadrosPreCalculados;
            Assert.Equal(15, frames[1].m_Lineas["L"].Inicio.X);
            Assert.Equal(20, frames[2].m_Lineas["L"].Inicio.X);
            Assert.Equal(20, frames[3].m_Lineas["L"].Inicio.X);
        }

        [Fact]
        public void ASavedSequenceKeepsItsPhysicsSkeletonFlag()
        {
            SecuenciaDeAnimacion sec = new SecuenciaDeAnimacion();
            sec.CrearEsqueletoDeFisica = true;
            SecuenciaDeAnimacion read = new SecuenciaDeAnimacion();
            // The method group sec.WriteInfoInFile serves as the Action<StreamWriter> that Saved
            // runs.
            read.ReadInfoFromFile(Saved(sec.WriteInfoInFile));
            Assert.True(read.CrearEsqueletoDeFisica);
        }

        [Fact]
        public void AnimationFramesKeepPaletteOffsetAndCategoryAndANegativeFrameShowsTheFirst()
        {
            string file = Path.Combine(Path.GetTempPath(), "AnimationTests.JPPAL");
            // The fixed name under the temp folder is overwritten on each run. SMALL is 10 by 10
            // with category BALLS, BIG is 20 by 20 with no category, and GROW lists SMALL and then
            // BIG.
            File.WriteAllText(file,
                "#LISTA_DE_SPRITES\nnombreDeSprite=SMALL\nnombreDeImagen=IMG\ncategoria=BALLS\nsourceWidth=10\nsourceHeight=10\nadd\n" +
                "nombreDeSprite=BIG\nnombreDeImagen=IMG\nsourceWidth=20\nsourceHeight=20\nadd\n" +
                "#LISTA_DE_ANIMACIONES\nnombreDeAnimacion=GROW\nnombreDeSprite=SMALL\n@new_element\nnombreDeSprite=BIG\n@new_element\nadd\n");
            PaletaDeSpritesClass paleta = new PaletaDeSpritesClass();
            paleta.CargarPaletaDeSprites(file, "");

            SpriteAnim grow = paleta.Animaciones["GROW"];
            SpriteClass small = grow.GetKeyFrameNumber(0);
            Assert.Same(paleta, small.PaletaDeSprites);
            Assert.Equal("BALLS", small.Categoria);
            // The test expects an offset of (5, 5) for the 10 by 10 sprite.
            Assert.Equal(new Point(5, 5), small.OffsetPosition);

            // With an out-of-range negative frame, the test expects the first sprite rather than
            // an exception.
            grow.CurrentFrame = -1;
            Assert.Equal("SMALL", grow.GetCurrentFrameSprite().NombreDeSprite);
        }
    }

    /// <summary>The ball characters' player and keyframe files, which need the running game.</summary>
    [Collection("Game")]
    public class AnimationPlayerTests
    {
        static XnaSecuenciaPlayer Player(string name)
        {
            // Each name gets its own file, so tests never read a file written by another.
            string file = Path.Combine(Path.GetTempPath(), "AnimationTests_" + name + ".jpchar");
            File.WriteAllText(file, AnimationTests.Moving);
            XnaSecuenciaPlayer player = null;
            // Built inside GameHost.Do because the player takes the running Game. Assigning to the
            // captured local hands the player back once Do returns.
            GameHost.Do(() => player = new XnaSecuenciaPlayer(GameHost.Game, "Imagenes\\", file, "MOVE"));
            return player;
        }

        [Fact]
        public void ANonLoopingSequenceHoldsItsLastFrame()
        {
            XnaSecuenciaPlayer player = Player("hold");
            player.Loop = false;
            // Five single steps from frame 0 would pass the last of the four frames. With Loop
            // off, the player is expected to stay on frame 3.
            for (int i = 0; i < 5; i++)
                player.GoToNextFrame(false, 1);

            Assert.Equal(3, player.CurrentFrameNumber);
            Assert.Equal(player.Secuencia._cuadrosPreCalculados[3].m_Lineas["L"].Inicio, player.Frame.m_Lineas["L"].Inicio);
        }

        [Fact]
        public void SteppingBackFromFrameZeroWrapsToTheLastFrame()
        {
            XnaSecuenciaPlayer player = Player("back");
            // From frame 0 a step back is expected to wrap to frame 3, the last of the four.
            player.GoToBeforeFrame();

            Assert.Equal(3, player.CurrentFrameNumber);
            Assert.Equal(player.Secuencia._cuadrosPreCalculados[3].m_Lineas["L"].Inicio, player.Frame.m_Lineas["L"].Inicio);
        }

        [Fact]
        public void ReachingTheEndOnTheFirstAdvanceReportsTheLastKeyframe()
        {
            XnaSecuenciaPlayer player = Player("end");
            string label = null;
            player.LastFrameReached += (anim, frame, number) => label = frame;
            // A single advance of 4 frames from frame 0 reaches the end on the very first call,
            // and the handler is expected to receive END as the frame label.
            player.GoToNextFrame(false, 4);

            Assert.Equal("END", label);
        }

        [Fact]
        public void ATransitionToAFrameNumberWithAnAngleOffsetRotatesTheEndPoseOnce()
        {
            XnaSecuenciaPlayer player = Player("turn");
            // AngleOffset is a quarter turn. The transition goes to frame number 2, and after its
            // second step it must be over, with the line start equal to the one seen halfway.
            player.AngleOffset = Math.PI / 2;
            player.StartTransitionFromCurrentFrame(2, "MOVE", 0);
            player.GoToNextFrame(false, 1);
            Point halfway = player.Frame.m_Lineas["L"].Inicio;
            player.GoToNextFrame(false, 1);

            Assert.False(player.IsInTransition);
            Assert.Equal(player.Frame.m_Lineas["L"].Inicio, halfway);
        }

        [Fact]
        public void ASavedKeyframeKeepsItsAngleHardCutAndImportedPalette()
        {
            GameHost.Do(() =>
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                // The culture is set to en-US so that 0.5 is written and parsed the same way. The
                // finally block puts it back, because the game thread keeps running the other
                // tests.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                try
                {
                    KeyFrameClass frame = new KeyFrameClass();
                    frame.ReferencePointAngle = 0.5;
                    frame.SaltoBruscoEntreCuadros = true;
                    // The palette comes from the game's loaded XnaGeneral.Paletas. Assert.Same
                    // below checks that reading the keyframe back gives the line that same palette
                    // object.
                    frame.PaletaDeSpritesImportada = XnaGeneral.Paletas["BALLS"];
                    frame.AddLinea(new Linea(new Point(0, 0), new Point(10, 0)) { nombreDeEstaLinea = "BALL#I_1" });
                    KeyFrameClass read = new KeyFrameClass();
                    read.ReadInfoFromFile(AnimationTests.Saved(frame.WriteInfoInFile));
                    Assert.Equal(0.5, read.ReferencePointAngle);
                    Assert.True(read.SaltoBruscoEntreCuadros);
                    Assert.Same(XnaGeneral.Paletas["BALLS"], read.m_Lineas["BALL#I_1"].PaletaSprites);
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
            });
        }
    }
}
