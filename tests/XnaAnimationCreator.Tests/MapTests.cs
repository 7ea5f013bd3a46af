/*
 * Exercises the map and tile grid code against the MAPA4 map: element boxes, tile save and load,
 * blended drawing, ray casting, path zones, flag lookup and screen picking. Most tests fetch the
 * map through a helper that first runs one host frame. Steps that touch the graphics device or
 * live characters run inside GameHost.Do. Tests that change the map, its characters or its view
 * put the old values back before ending. The Game collection makes xUnit run these tests one at a
 * time with the other test classes in it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaAnimationCreator;
using Xunit;

namespace XnaAnimationCreator.Tests
{
    /// <summary>Map and tile grid reading, drawing, picking, rays and path grids, on the shipped MAPA4.</summary>
    [Collection("Game")]
    public class MapTests
    {
        /// <summary>
        /// Runs one frame of the shared game host before looking MAPA4 up by name, then returns
        /// whatever GetMap gives.
        /// </summary>
        static XNAMap Mapa4()
        {
            GameHost.Frames(1);
            return XnaGeneral.GetMap("MAPA4");
        }

        [Fact]
        public void TheScaledBoxOfTheTrialLineScalesItsCornerAndSizeOnce()
        {
            MapElement line = Mapa4().Element("TRIALLINE");
            // The expected box at scale 2 is the unscaled box with every field doubled once.
            // Halved, it spans x 1404 to 1412 and y -64 to 64, which holds the map point (1408, 0)
            // that the zoom-two picking test aims at.
            Assert.Equal(new Rectangle(2808, -128, 16, 256), MapElement.GetBigRectFromElements(new List<MapElement> { line }, 2));
        }

        [Fact]
        public void ATileWithOnlyALayerTwoSpriteIsSavedAndReadBack()
        {
            XNAMap map = Mapa4();
            // Two columns by one row of 64-pixel tiles. Only the second tile gets anything, and
            // only on layer 2, so the first tile and the second tile's base sprite stay empty in
            // the saved data.
            TileGrid grid = new TileGrid("G", 2, 1, 64, 64, Point.Zero, map);
            grid.TileMap[1, 0].SpriteLayer2 = map.PaletaSprites.BuscarSpritePorNombre("BLOQUE2");
            // A fresh grid on the same map is filled only from the bytes that WriteInfoInFile
            // produced, so the layer-two name can only come from the saved data.
            TileGrid read = new TileGrid(map);
            read.ReadInfoFromFile(AnimationTests.Saved(grid.WriteInfoInFile));
            Assert.Equal("BLOQUE2", read.TileMap[1, 0].NombreDeImagenLayer2);
        }

        [Fact]
        public void AGridAtHalfOpacityDrawsHalfOverBlack()
        {
            XNAMap map = Mapa4();
            // Both colours are filled in inside GameHost.Do and checked after it returns.
            Color tile = Color.Transparent, drawn = Color.Transparent;
            GameHost.Do(() =>
            {
                GraphicsDevice device = GameHost.Game.GraphicsDevice;
                TileGrid grid = new TileGrid("G", 1, 1, 64, 64, Point.Zero, map) { Opacity = 0.5 };
                grid.TileMap[0, 0].Sprite = map.PaletaSprites.BuscarSpritePorNombre("BLOQUE");
                Color[] pixel = new Color[1];
                // Reads the texture's top-left pixel as the reference colour for the drawn tile.
                map.PaletaSprites.Imagenes.GetTextura("BLOQUE").Textura2D.GetData(0, new Rectangle(0, 0, 1, 1), pixel, 0, 1);
                tile = pixel[0];

                using (RenderTarget2D target = new RenderTarget2D(device, 64, 64))
                using (SpriteBatch batch = new SpriteBatch(device))
                {
                    device.SetRenderTarget(target);
                    // With NonPremultiplied blending, an opaque source drawn at alpha a over black
                    // gives its colour times a. At opacity 0.5, each channel should therefore land
                    // near half the reference.
                    device.Clear(Color.Black);
                    batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    grid.DrawTile(batch, Point.Zero, grid.TileMap[0, 0], 1, 1, new Point(32, 32), false);
                    batch.End();
                    // The target is unbound before GetData, because XNA does not allow reading a
                    // render target while it is still set on the device.
                    device.SetRenderTarget(null);
                    target.GetData(0, new Rectangle(32, 32, 1, 1), pixel, 0, 1);
                    drawn = pixel[0];
                }
            });
            // Each channel may be off by two either way for rounding. For example, a reference red
            // of 200 accepts 98 to 102; only red and green are checked.
            Assert.InRange(drawn.R, tile.R / 2 - 2, tile.R / 2 + 2);
            Assert.InRange(drawn.G, tile.G / 2 - 2, tile.G / 2 + 2);
        }

        [Fact]
        public void ARayStopsAtTheNearestFloorInFrontOfACharacter()
        {
            XNAMap map = Mapa4();
            GameHost.Do(() =>
            {
                // The target's team is set to one past the shooter's so the two are on different
                // teams. The original value is restored in the finally block.
                Character shooter = map.Char("SOCCER_1"), target = map.Char("VOLLEY_1");
                int team = target.Team;
                target.Team = shooter.Team + 1;
                Point h = new Point(500, 300);
                Dictionary<string, HitPoint> points = target.HitPoints.HitPoints;
                // Puts a hitpoint of diameter 20 at (500, 300) on the target, as what the ray
                // could reach if nothing stood in front of it.
                points.Add("T", new HitPoint("T", h, h, "", 0, 20));
                // Two vertical floor segments cross the ray's row at x 440 and x 470. Both lie
                // between the start at x 400 and the hitpoint at x 500.
                var near = new Piso.Segmento { P1 = new Point(h.X - 60, h.Y - 50), P2 = new Point(h.X - 60, h.Y + 50) };
                var far = new Piso.Segmento { P1 = new Point(h.X - 30, h.Y - 50), P2 = new Point(h.X - 30, h.Y + 50) };
                map.Pisos.Segmentos.Add(near);
                map.Pisos.Segmentos.Add(far);
                try
                {
                    var hit = map.DispararRayo(shooter, new Point(h.X - 100, h.Y), 0, 200, out Character chr, out HitPoint hp, out double x, out double y);
                    Assert.Equal(EnumGolpeoRayo.Piso, hit);
                    // Stopping at x 440 rather than 470 shows that the crossing nearest the start
                    // wins over both the farther floor and the target. Precision 0 compares after
                    // rounding to whole units.
                    Assert.Equal(h.X - 60, x, 0);
                }
                finally
                {
                    // Runs even when an assert fails, so the extra floors, hitpoint and team
                    // change are never left behind.
                    map.Pisos.Segmentos.Remove(near);
                    map.Pisos.Segmentos.Remove(far);
                    points.Remove("T");
                    target.Team = team;
                }
            });
        }

        /// <summary>Walls at (1,0) and (0,1) cut off the corner cell; (3,3) is a wall in the last row and column.</summary>
        [Fact]
        public void ThePathGridKeepsACutOffCornerApartAndSeesAWallInTheLastRowAndColumn()
        {
            // Built with a null map; only its 4 by 4 cells and their hardness are handed to
            // GetMapMatrix.
            TileGrid grid = new TileGrid("G", 4, 4, 64, 64, Point.Zero, null);
            foreach (Point p in new[] { new Point(1, 0), new Point(0, 1), new Point(3, 3) })
                grid.TileMap[p.X, p.Y].Dureza = TileGrid.EnumDureza.Solid;

            // The corner (0,0), sealed off by the two walls beside it, must get a zone number
            // different from the open cell (2,0). The wall at (3,3) must get 0, which shows the
            // last row and column are scanned.
            int[,] zones = Mapa4().GetMapMatrix(grid);
            Assert.Equal(65, zones[0, 0]);
            Assert.Equal(66, zones[2, 0]);
            Assert.Equal(0, zones[3, 3]);
        }

        [Fact]
        public void AFlagIsFoundByItsNameInAnyCase()
        {
            XNAMap map = Mapa4();
            // Both spellings return the same instance, so the lookup ignores case.
            Assert.Same(map.Flag("INICIO"), map.Flag("Inicio"));
        }

        [Fact]
        public void AtZoomTwoTheElementUnderTheScreenPointIsPicked()
        {
            XNAMap map = Mapa4();
            MapElement picked = null;
            GameHost.Do(() =>
            {
                // The old zoom and scroll are kept here and set back once the pick is done.
                double zoom = map.Zoom;
                Point scroll = map.Scroll;
                map.Zoom = 2;
                map.Scroll = new Point(1000, -200);
                // The map point (1408, 0) is turned into a screen point under zoom 2 and scroll
                // (1000, -200). Picking that screen point must then lead back to the element that
                // contains it.
                picked = map.GetElementAtScreenPoint(map.GetScreenPointAtMapPoint(new Point(1408, 0)));
                map.Zoom = zoom;
                map.Scroll = scroll;
            });
            Assert.Same(map.Element("TRIALLINE"), picked);
        }
    }
}
