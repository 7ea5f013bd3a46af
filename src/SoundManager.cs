/*
 * Keeps one looping SoundEffectInstance per cue name, created from the content asset at folder
 * plus "/" plus the cue name the first time Play asks for that cue, and reused after that. Play
 * always restarts a cue from the start. IsPlaying, Pause and Resume only look a cue up and never
 * load it, so a cue that was never played reads as not playing and is left alone. Nothing in this
 * class assigns the static Instance, so it must be set before other code calls it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace XnaAnimationCreator
{
    /// <summary>
    /// Plays the game's music cues. Cue "x" is the SoundEffect "folder\x" of the game's content,
    /// loaded on its first Play and kept. Each cue loops, and Pause or Resume only act on a cue that
    /// is playing or paused.
    /// </summary>
    public class SoundManager
    {
        //================================================
        //VARIABLES PRIVADAS
        //================================================
        private Game _game;
        private string _folder;
        /// <summary>
        /// Keys are the cue strings exactly as passed, and the default comparer is case-sensitive,
        /// so "nivel1" and "Nivel1" would be two entries with two instances.
        /// </summary>
        private Dictionary<string, SoundEffectInstance> _cues = new Dictionary<string, SoundEffectInstance>();
        //================================================
        //PUBLIC PROPERTIES
        //================================================
        public static SoundManager Instance { get; set; }
        //================================================
        //DECLARACIONES
        //================================================
        public SoundManager(Game game, string folder)
        {
            _game = game;
            _folder = folder;
        }
        //================================================
        //UPDATE
        //================================================
        public void Update(GameTime gameTime)
        {
        }
        //================================================
        //CUES
        //================================================
        public void Play(string cue)
        {
            SoundEffectInstance instance;
            if (!_cues.TryGetValue(cue, out instance))
            {
                // If the content load throws, nothing is added, so the next Play of the same cue
                // tries the load again.
                instance = _game.Content.Load<SoundEffect>(_folder + "/" + cue).CreateInstance();
                instance.IsLooped = true;
                _cues.Add(cue, instance);
            }
            // Stop first, because Play on a paused instance would carry on from where it paused
            // instead of starting over.
            instance.Stop();
            instance.Play();
        }
        public bool IsPlaying(string cue)
        {
            SoundEffectInstance instance;
            return _cues.TryGetValue(cue, out instance) && instance.State == SoundState.Playing;
        }
        public void Pause(string cue)
        {
            // Going through IsPlaying keeps the indexer below from throwing on an unknown cue, and
            // it leaves stopped or already paused cues alone.
            if (IsPlaying(cue))
                _cues[cue].Pause();
        }
        public void Resume(string cue)
        {
            SoundEffectInstance instance;
            if (_cues.TryGetValue(cue, out instance) && instance.State == SoundState.Paused)
                instance.Resume();
        }
        public void StopAll()
        {
            // Instances stay cached after Stop; Resume will not restart them, since they are
            // stopped rather than paused, but Play will.
            foreach (SoundEffectInstance instance in _cues.Values)
                instance.Stop();
        }
    }
}
