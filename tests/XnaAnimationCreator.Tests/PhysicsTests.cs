/*
 * Tests hits between characters, collision push-outs, floor and line geometry, line save and load,
 * and the idle citizen AI on MAPA4. Characters come from a small subclass that counts the hits it
 * takes, built inside GameHost.Do. The Fight helper sets up an attacker and a victim whose
 * hitpoints overlap, so one GameManagerClass.Update should give exactly one hit. Push-out loops
 * run under a five-second limit, and the wall test swaps the map's floors and restores them in a
 * finally block.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using XnaAnimationCreator;
using Xunit;

namespace XnaAnimationCreator.Tests
{
    /// <summary>Hit tests, collision push-outs, line geometry and the idle AI.</summary>
    [Collection("Game")]
    public class PhysicsTests
    {
        /// <summary>A soccer-ball character on MAPA4 that counts the hits it takes.</summary>
        class Chr : Character
        {
            /// <summary>
            /// Incremented on each GotHit call. OnHit, if set, then runs with this character, which
            /// lets a test act in the middle of a hit.
            /// </summary>
            public int Hits;
            public Action<Chr> OnHit;
            public Chr(XNAMap map) : base(GameHost.Game, "SOCCER", "Imagenes\\", "Caracteres\\SOCCER.jpchar", "GIRANDO", false, null)
            {
                Mapa = map;
                LimitMap.Add("LINEA2");
            }
            public override void GotHit(Character c, HitPoint h, HitPoint got, AttackInfoClass a, Vector2 d)
            {
                Hits++;
                if (OnHit != null) OnHit(this);
            }
        }

        static Chr New()
        {
            Chr c = null;
            GameHost.Do(() => c = new Chr(XnaGeneral.GetMap("MAPA4")));
            return c;
        }

        /// <summary>
        /// Makes a hitpoint with both points at (x, 0), no linked line, angle 0 and the given
        /// diameter.
        /// </summary>
        static HitPoint Point(string name, int x, double diameter)
        {
            return new HitPoint(name, new Point(x, 0), new Point(x, 0), "", 0, diameter);
        }

        /// <summary>The call must end within a few seconds.</summary>
        static void Ends(Action a)
        {
            // Runs the action on a pool thread and fails with the message if it has not finished
            // within 5000 ms.
            Assert.True(Task.Run(a).Wait(5000), "the push-out loop did not end");
        }

        [Fact]
        public void HitpointsOfRadiusFiveCollideEightApart()
        {
            // A diameter of 10 gives each hitpoint a radius of 5, so they touch up to 10 apart;
            // centres 8 apart overlap.
            Assert.True(new CharacterManagerClass(null).DoesHitpointCollide(Point("A", 0, 10), Point("B", 8, 10)));
        }

        /// <summary>An attacker at the origin with attack "golpe" on hitpoint H, and a non-player victim with V.</summary>
        static GameManagerClass Fight(out Chr attacker, out Chr victim)
        {
            Chr a = New(), v = New();
            GameManagerClass gm = new GameManagerClass(a.Mapa, null, null);
            GameHost.Do(() =>
            {
                foreach (Chr c in new[] { a, v })
                {
                    // Bound boxes are computed before the characters join the manager.
                    c.SecuenciaPlayer.Frame.CalculateBoundBox();
                    gm.AddCharacter(c);
                }
                // H at x 0 and V at x 4, both of diameter 10, overlap by 6, so an active attack on
                // H reaches V.
                a.SecuenciaPlayer.Frame.Hitpoints.HitPoints.Add("H", Point("H", 0, 10));
                v.SecuenciaPlayer.Frame.Hitpoints.HitPoints.Add("V", Point("V", 4, 10));
                // Not a player, so the victim counts as an enemy.
                v.IsAPlayer = false;
                a.Attacks.Create("golpe", Vector2.Zero, 1, 1).AddHitpoint("H");
                a.Attacks.Get("golpe").Active = true;
            });
            attacker = a;
            victim = v;
            return gm;
        }

        [Fact]
        public void AnAttackerThatCanHitEnemiesButNotPlayersHitsAnEnemy()
        {
            Chr a, v;
            GameManagerClass gm = Fight(out a, out v);
            // Hitting players is off, but the victim is not a player, so the hit still lands once.
            a.CanHitPlayers = false;
            gm.Update(new GameTime());
            Assert.Equal(1, v.Hits);
        }

        [Fact]
        public void AnEnemyThatDiesOfAHitLeavesTheManagerWithoutBreakingTheCheck()
        {
            Chr a, v;
            GameManagerClass gm = Fight(out a, out v);
            // The victim kills itself inside its own hit, leaving the manager while the check is
            // still running.
            v.OnHit = c => c.Kill();
            gm.Update(new GameTime());
            Assert.Equal(1, v.Hits);
            Assert.DoesNotContain(v, gm.CharacterManager._characters);
        }

        [Fact]
        public void AHitThatGivesTheEnemyANewHitpointDoesNotBreakTheCheck()
        {
            Chr a, v;
            GameManagerClass gm = Fight(out a, out v);
            // Adds a hitpoint to the victim's dictionary during the hit. The check still completes
            // and counts one hit.
            v.OnHit = c => c.SecuenciaPlayer.Frame.Hitpoints.HitPoints["V2"] = Point("V2", 100, 1);
            gm.Update(new GameTime());
            Assert.Equal(1, v.Hits);
        }

        [Fact]
        public void AnAttackNamingAMissingHitpointHitsNoEnemy()
        {
            Chr a, v;
            GameManagerClass gm = Fight(out a, out v);
            // The attack now also names a hitpoint the attacker lacks. The update still completes,
            // with the single hit from H.
            a.Attacks.Get("golpe").AddHitpoint("NOPE");
            gm.Update(new GameTime());
            Assert.Equal(1, v.Hits);
        }

        [Fact]
        public void AHitpointIsNullBeforeAnyCollisionPass()
        {
            // No collision pass has run on this new character yet.
            Assert.Null(New().GetHitpoint("HITPOINT1"));
        }

        [Fact]
        public void RunSpeedsTheCharacterUpSideways()
        {
            Chr c = New();
            GameHost.Do(() => c.Face = Character.CharDir.Right);
            // Facing right, Run sets the horizontal direction to 1 and leaves the vertical
            // direction at 0.
            c.Run(1, 10, 1, 2);
            Assert.Equal(1, c.DireccionX);
            Assert.Equal(0, c.DireccionY);
        }

        [Fact]
        public void AWallSegmentRightAtTheCharactersXPushesItLeftAndTheLoopEnds()
        {
            Chr c = New();
            XNAMap map = c.Mapa;
            Piso pisos = map.Pisos;
            Piso.Segmento wall = new Piso.Segmento { P1 = new Point(300, 10), P2 = new Point(300, 30) };
            // Line info is computed once the points are set and before the segment goes on the
            // map.
            wall.ActualizarBoundBoxAndLineInfo();
            // The map's floors are replaced by this single wall and put back in finally.
            map.Pisos = new Piso();
            map.Pisos.Segmentos.Add(wall);
            try
            {
                // The character's x lies exactly on the wall's x. This is the edge case that must
                // still push left and let the loop finish.
                c.Position = new Point(300, 0);
                Ends(() => c.VerifyCollisionV6(1));
                Assert.True(c.PositionX < 300);
            }
            finally
            {
                map.Pisos = pisos;
            }
        }

        [Fact]
        public void ASteepLineIntoATileRightAtTheCharactersXPushesItLeftAndTheLoopEnds()
        {
            Chr c = New();
            c.SecuenciaPlayer.Frame.m_Lineas.Add("CENTRO", new Linea(new Point(0, 0), new Point(0, 30)) { nombreDeEstaLinea = "CENTRO" });
            c.LimitMap.Add("CENTRO");
            // Column 12 of MAPA4's floor starts at x 768; column 11 is the gap.
            c.Position = new Point(768, 40);
            Ends(() => c.VerifyCollisionV6WithTileGrid(1));
            // Pushed to 767, one pixel short of the tile's left edge at 768.
            Assert.Equal(767, c.PositionX);
        }

        [Fact]
        public void AnIdleCitizenWithoutFlagsJumpsOnlyNowAndThen()
        {
            Chr c = New();
            AICitizen ai = new AICitizen { Character = c };
            int jumps = 0;
            // One three-second step, then 50 steps of 0.01 seconds, half a second more. KeyJump is
            // cleared before each step, so only that step's jump is counted.
            ai.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(3)));
            for (int i = 0; i < 50; i++)
            {
                c.KeyJump = false;
                ai.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.01)));
                if (c.KeyJump) jumps++;
            }
            Assert.Equal(0, jumps);
        }

        [Fact]
        public void CopyFromTakesTheLinkedLineAngle()
        {
            HitPoint from = new HitPoint("A", new Point(0, 0), new Point(10, 0), "L", 1.0, 4);
            HitPoint to = new HitPoint("A", new Point(0, 0), new Point(10, 0), "L", 0, 4);
            to.CopyFrom(from);
            // The linked line angle 1.0 from the source replaces the target's 0.
            Assert.Equal(1.0, to.AnguloDeLineaQueLinkea);
        }

        [Fact]
        public void SideAndHeightTestsUseTheLinesOwnIntercept()
        {
            // The line y = x - 10: at y 0 it is at x 10, and at x 0 it is at y -10.
            Point l1 = new Point(10, 0), l2 = new Point(20, 10);
            Assert.True(Linea.DoesPointIsLeftToLineFunction(new Point(0, 0), l1, l2));
            // At x 0 the line is at y -10, and the point's y of 0 measured against that must not
            // count as over.
            Assert.False(Linea.DoesPointIsOverToLineFunction(new Point(0, 0), l1, l2));
        }

        [Fact]
        public void ASegmentEditedFromVerticalToSlopedIsNoLongerPerpendicular()
        {
            Piso.Segmento s = new Piso.Segmento { P1 = new Point(0, 0), P2 = new Point(0, 10) };
            s.ActualizarBoundBoxAndLineInfo();
            s.P2 = new Point(10, 10);
            // Line info is recomputed after the edit, and the sloped segment must now report
            // Perpendicular as false.
            s.ActualizarBoundBoxAndLineInfo();
            Assert.False(s.Perpendicular);
        }

        [Fact]
        public void ALineKeepsItsParentAngleAdditiveAndAttenuationSettingsThroughSaveAndLoad()
        {
            Linea saved = new Linea(new Point(0, 0), new Point(10, 0))
            {
                nombreDeEstaLinea = "L", UsarAnguloDelPadre = false, DrawInAdditive = true, Atenuacion = 3, AtenuacionInversa = true
            };
            // Starts as a zero-length line with no settings given, so each checked value has to
            // come from what was read.
            Linea loaded = new Linea(new Point(0, 0), new Point(0, 0));
            loaded.ReadInfoFromFile(AnimationTests.Saved(saved.WriteInfoInFile));
            Assert.False(loaded.UsarAnguloDelPadre);
            Assert.True(loaded.DrawInAdditive);
            Assert.Equal(3, loaded.Atenuacion);
            Assert.True(loaded.AtenuacionInversa);
        }
    }
}
