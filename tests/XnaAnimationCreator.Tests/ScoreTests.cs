/*
 * Checks the per-player score bookkeeping of XNAJuego, built with no host: how setting a new score
 * rolls the previous one into the accumulated total, how the best score is kept, how the average
 * is worked out and what ResetScores restores.
 */
using XnaAnimationCreator;
using Xunit;

namespace XnaAnimationCreator.Tests
{
    public class ScoreTests
    {
        [Fact]
        public void ALowerScoreBanksTheLastOneAndTheBestIsKept()
        {
            XNAJuego juego = new XNAJuego(null);
            // Dropping from 50 to 10 banks the 50 into AcumScoreP1. P2's first score banks nothing
            // because its previous score was 0.
            juego.ScoreP1 = 50;
            juego.ScoreP1 = 10;
            juego.ScoreP2 = 7;

            Assert.Equal(50, juego.AcumScoreP1);
            Assert.Equal(50, juego.MaxScoreP1);
            Assert.Equal(10, juego.ScoreP1);
            Assert.Equal(0, juego.AcumScoreP2);
            Assert.Equal(7, juego.MaxScoreP2);
        }

        [Fact]
        public void AveragesCountTheCurrentAttemptAndNoAttemptsGiveZero()
        {
            XNAJuego juego = new XNAJuego(null);
            juego.ScoreP1 = 90;
            Assert.Equal(0, juego.AvgP1());

            // With 90 banked and 30 current, three attempts give (90 + 30) / 3 = 40.
            juego.ScoreP1 = 30;
            juego.Attempt = 3;
            Assert.Equal(40, juego.AvgP1());
        }

        [Fact]
        public void ResetScoresClearsEverythingAndStartsTheFirstAttempt()
        {
            XNAJuego juego = new XNAJuego(null);
            juego.ScoreP1 = 80;
            juego.ScoreP2 = 20;
            juego.ScoreP1 = 5;

            juego.ResetScores();

            Assert.Equal(0, juego.ScoreP1 + juego.AcumScoreP1 + juego.MaxScoreP1);
            Assert.Equal(0, juego.ScoreP2 + juego.AcumScoreP2 + juego.MaxScoreP2);
            Assert.Equal(1, juego.Attempt);
        }
    }
}
