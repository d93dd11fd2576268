using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using Fensavex.Framework.Core;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Sound
{
    /// <summary>Provides XACT SFX, Music &amp; VolumeControl functionality for games
    /// that target the Windows PC and the Xbox 360 console.
    /// </summary>
    public class SoundComponent : GameComponent, IMusicService, IVolumeControl, ISoundService, ISoundConfiguration
    {
        /// <summary>Describes possible states for Music transition service</summary>
        enum MusicTransitionTarget
        {
            Play,
            Stop,
            Pause
        }

        /// <summary>Defines a Finish Sound playback condition.</summary>
        class SoundStoppedCondition
        {
            /// <summary>Gets a Predicate that is used to define whether source SoundCue is stopped.</summary>
            /// <param name="item">Item that stores information about sound playback.</param>
            /// <returns>Whether a sound item has finished its playback.</returns>
            public static bool StoppedPredicate(SoundCueItem item)
            {
                return item.Cue.IsDisposed;
            }
        }//class SoundStoppedCondition

        /// <summary>Defines a Sound search condition.</summary>
        class SoundCueSearchPredicate
        {
            /// <summary>
            /// Initializes a new instance of the SoundCueSearchPredicate class.
            /// </summary>
            /// <param name="soundName">Name of the sound to search</param>
            public SoundCueSearchPredicate(string soundName)
            {
                _soundName = soundName;
            }
            /// <summary>
            /// Returns whether specified sound item has a name that is
            /// equal to the sound name this SoundCueSearchPredicate class.
            /// </summary>
            /// <param name="item">Item that stores information about sound playback.</param>
            /// <returns>Whether specified sound item is the same object.</returns>
            public bool Predicate(SoundCueItem item)
            {
                return item.Cue.Name == _soundName;
            }

            // Data
            string _soundName;
        }//class SoundCueSearchPredicate


        /// <summary>Stores information about playing sounds.</summary>
        class SoundCueItem
        {
            /// <summary>Initializes a new instance of the SoundCueItem class.</summary>
            /// <param name="cue">A reference to Cue object stored as XACT wave bank.</param>
            /// <param name="eventID">Id of the event to be fired after a sound finishes playback.</param>
            /// <param name="context">An object that will be passed to a callback function after the sound has finished its playback.</param>
            public SoundCueItem(Cue cue, EventID eventID, object context)
            {
                _cue = cue;
                _eventID = eventID;
                _context = context;
            }

            /// <summary>Gets a reference to Cue object stored as xact wave bank.</summary>
            public Cue Cue
            {
                get { return _cue; }
            }
            /// <summary>Gets id of the event to be fired after the sound has finished playback.</summary>
            public EventID EventID
            {
                get { return _eventID; }
            }
            /// <summary>Gets an object that will be passed to a callback function after the sound has finished its playback</summary>
            public object Context
            {
                get { return _context; }
            }

            // Data
            readonly Cue _cue; //Read-only reference to XACT Cue object
            readonly EventID _eventID; //Read-only callback identifier
            readonly object _context; //Read-only data
        }//class SoundCueItem

        /// <summary>Stores Information about playing music.</summary>
        class MusicItem
        {
            /// <summary>
            /// Initializes a new instance of the MusicItem class.
            /// </summary>
            /// <param name="cue">A reference to Cue object stored as XACT wave bank.</param>
            public MusicItem(Cue cue)
            {
                _cue = cue;
                _paused = false;
            }

            /// <summary>Gets a reference to Cue object stored as XACT wave bank.</summary>
            public Cue Cue
            {
                get { return _cue; }
            }
            /// <summary>Gets or sets whether current music playback is on pause.</summary>
            public bool Paused
            {
                get { return _paused; }
                set { _paused = value; }
            }

            Cue _cue;
            bool _paused;
        }//class MusicItem

        /// <summary>
        /// Initializes a new instance of the SoundComponent class.
        /// </summary>
        /// <param name="game">A reference to Game object that class will be attached to.</param>
        public SoundComponent(Game game) : base(game)
        {
            _categoryVolumes = new Dictionary<string, float>(4);
            _cueSoundItems = new List<SoundCueItem>(4);
        }
        /// <summary>
        /// Performs first-time initialization.
        /// </summary>
        public override void Initialize()
        {
            _eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));
            base.Initialize();
        }
        /// <summary>
        /// Updates content played with XACT API.
        /// </summary>
        /// <param name="gameTime">The current GameTime.</param>
        public override void Update(GameTime gameTime)
        {
            // XACT advances its cues here: clip events, stop detection and the end of each sound.
            if (_audioEngine != null)
            {
                _audioEngine.Update();
            }
            // The list is locked because play and query calls may come from other threads while
            // Update runs.
            lock (_cueSoundItems)
            {
                foreach (SoundCueItem item in _cueSoundItems)
                {
                    // A stopped cue posts its finish event only when an event ID was given, then
                    // is disposed; RemoveAll below then drops every disposed item.
                    if (item.Cue.IsStopped)
                    {
                        if (item.EventID != null)
                        {
                            _eventService.PostEvent(item.EventID, this, new SoundEventArgs(item.Context));
                        }
                        item.Cue.Dispose();
                    }
                }
                _cueSoundItems.RemoveAll(SoundStoppedCondition.StoppedPredicate);
            }
            base.Update(gameTime);
        }

        /// <summary>Setup all necessary files assets to initialize this sound component.</summary>
        /// <param name="soundProjectPath">Full path to the XACT sound project.</param>
        /// <param name="soundBank">Full path to the XACT Sound Bank, created by XACT sound project.</param>
        /// <param name="waveBank">Full path to the XACT Wave Bank, created by XACT sound project.</param>
        public void SetConfigParams(string soundProjectPath, string soundBank, string waveBank)
        {
            _audioEnginePath = soundProjectPath;
            _soundBankPath = soundBank;
            _waveBankPath = waveBank;
        }

        /// <summary>
        /// SetConfigParams must be called first; any missing path throws. The engine is created
        /// first because both banks are built on it.
        /// </summary>
        public void Load()
        {
            if (_audioEnginePath == null || _soundBankPath == null || _waveBankPath == null)
            {
                throw new Exception();
            }
            _audioEngine = new AudioEngine(_audioEnginePath);
            _soundBank = new SoundBank(_audioEngine, _soundBankPath);
            _waveBank = new WaveBank(_audioEngine, _waveBankPath);
        }

        /// <summary>
        /// Releases the current music, the banks and the engine that Load created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _audioEngine != null)
            {
                if (_currentMusic != null)
                {
                    ReleaseCue(_currentMusic.Cue);
                }
                _soundBank.Dispose();
                _waveBank.Dispose();
                _audioEngine.Dispose();
            }
            base.Dispose(disposing);
        }

        #region ISoundService Members
        /// <summary>
        /// Plays sound in 2D space
        /// </summary>
        /// <param name="soundName">Full path and name xact cue file</param>
        /// <param name="finishedEventID">Identifier of event to be fired after this sound has been completed</param>
        /// <param name="context">User data to be returned within SoundEventArgs event argument</param>
        public void PlaySound(string soundName, EventID finishedEventID, object context)
        {
            Cue cue = _soundBank.GetCue(soundName);
            if (cue != null)
            {
                // Playback starts before the item is listed, so Update may see a short cue already
                // stopped on its next pass.
                cue.Play();

                lock (_cueSoundItems)
                {
                    _cueSoundItems.Add(new SoundCueItem(cue, finishedEventID, context));
                }
            }
        }

        /// <summary>
        /// Plays sound in 3D space or Plays sound in 2D space
        /// </summary>
        /// <param name="soundName">Full path and name xact cue file</param>
        /// <param name="emitterPos"></param>
        /// <param name="listenerPos"></param>
        /// <param name="emitterVelocity"></param>
        /// <param name="listenerVelocity"></param>
        /// <param name="finishedEventID">Identifier of event to be fired after this sound has been completed</param>
        /// <param name="context">User data to be returned within SoundEventArgs event argument</param>
        public void PlaySound3D(string soundName, Vector3 emitterPos, Vector3 listenerPos, Vector3 emitterVelocity, Vector3 listenerVelocity, EventID finishedEventID, object context)
        {
            AudioEmitter emitter = new AudioEmitter();
            AudioListener listener = new AudioListener();

            emitter.Position = emitterPos;
            listener.Position = listenerPos;
            emitter.Velocity = emitterVelocity;
            listener.Velocity = listenerVelocity;

            // Unlike PlaySound, this does not check for a null cue.
            Cue cue = _soundBank.GetCue(soundName);
            cue.Apply3D(listener, emitter);
            cue.Play();

            lock (_cueSoundItems)
            {
                _cueSoundItems.Add(new SoundCueItem(cue, finishedEventID, context));
            }
        }
        /// <summary>
        /// Plays sound in 3D space or Plays sound in 2D space
        /// </summary>
        /// <param name="soundName">Full path and name xact cue file</param>
        /// <param name="emitterPos"></param>
        /// <param name="listenerPos"></param>
        /// <param name="finishedEventID">Identifier of event to be fired after this sound has been completed</param>
        /// <param name="context">User data to be returned within SoundEventArgs event argument</param>
        public void PlaySound3D(string soundName, Vector3 emitterPos, Vector3 listenerPos, EventID finishedEventID, object context)
        {
            AudioEmitter emitter = new AudioEmitter();
            AudioListener listener = new AudioListener();

            emitter.Position = emitterPos;
            listener.Position = listenerPos;

            Cue cue = _soundBank.GetCue(soundName);
            cue.Apply3D(listener, emitter);
            cue.Play();

            lock (_cueSoundItems)
            {
                _cueSoundItems.Add(new SoundCueItem(cue, finishedEventID, context));
            }
        }

        /// <summary>
        /// Returns whether cue specified by soundName is playing
        /// </summary>
        /// <param name="soundName">Full path and name xact cue file</param>
        /// <returns>False if the cue is not playing, otherwise true</returns>
        public bool IsPlaying(string soundName)
        {
            lock (_cueSoundItems)
            {
                SoundCueItem cueItem = FindSoundCue(soundName);
                if (cueItem != null)
                {
                    // Only the first cue with this name is checked.
                    return cueItem.Cue.IsPlaying;
                }
            }

            return false;
        }

        /// <summary>
        /// Updates position of the sound.
        /// </summary>
        /// <param name="soundName">Full path and name xact cue file</param>
        /// <param name="emitterPos">new position of an emmiter this sound will be played from</param>
        /// <param name="listenerPos">new position of sound</param>
        /// <param name="emitterVelocity">new velocity of an emmiter this sound will be played from</param>
        /// <param name="listenerVelocity">new velocity of sound</param>
        public void UpdateSoundProperties(string soundName, Vector3 emitterPos, Vector3 listenerPos, Vector3 emitterVelocity, Vector3 listenerVelocity)
        {
            lock (_cueSoundItems)
            {
                SoundCueItem cueItem = FindSoundCue(soundName);
                if (cueItem != null)
                {

                    AudioEmitter emitter = new AudioEmitter();
                    AudioListener listener = new AudioListener();

                    emitter.Position = emitterPos;
                    listener.Position = listenerPos;
                    emitter.Velocity = emitterVelocity;
                    listener.Velocity = listenerVelocity;

                    cueItem.Cue.Apply3D(listener, emitter);
                }
            }
        }

        /// <summary>
        /// Stops playing sound
        /// </summary>
        /// <param name="soundName">Full path and name xact cue file</param>
        public void StopSound(string soundName)
        {
            lock (_cueSoundItems)
            {
                SoundCueItem cueItem = FindSoundCue(soundName);
                if (cueItem != null)
                {
                    // Immediate stop; the item is disposed and removed on the next Update.
                    cueItem.Cue.Stop(AudioStopOptions.Immediate);
                }
            }
        }
        /// <summary>
        /// Stops playing all sound
        /// </summary>
        public void StopAll()
        {
            lock (_cueSoundItems)
            {
                foreach (SoundCueItem cueItem in _cueSoundItems)
                {
                    cueItem.Cue.Stop(AudioStopOptions.Immediate);
                }
            }
        }
        /// <summary>
        /// Pauses and resumes playing sound.
        /// </summary>
        /// <param name="soundName">Full path and name xact cue file</param>
        /// <param name="pause">True if we should pause, false is we should resume playing.</param>
        public void SetPause(string soundName, bool pause)
        {
            lock (_cueSoundItems)
            {
                SoundCueItem cueItem = FindSoundCue(soundName);
                if (cueItem != null)
                {
                    if (pause && cueItem.Cue.IsPlaying)
                    {
                        cueItem.Cue.Pause();
                    }
                    else if (!pause && cueItem.Cue.IsPaused)
                    {
                        cueItem.Cue.Resume();
                    }
                }
            }
        }
        /// <summary>
        /// Pauses and resumes playing of all sounds.
        /// </summary>
        /// <param name="pause">True if we should pause, false is we should resume playing.</param>
        public void SetPauseAll(bool pause)
        {
            lock (_cueSoundItems)
            {
                foreach (SoundCueItem cueItem in _cueSoundItems)
                {
                    if (pause && cueItem.Cue.IsPlaying)
                    {
                        cueItem.Cue.Pause();
                    }
                    else if (!pause && cueItem.Cue.IsPaused)
                    {
                        cueItem.Cue.Resume();
                    }
                }
            }
        }
        /// <summary>
        /// Returns whether sound is on pause
        /// </summary>
        /// <param name="soundName">Full path and name xact cue file</param>
        /// <returns>True is sound has been paused, otherwise false</returns>
        public bool IsPaused(string soundName)
        {
            lock (_cueSoundItems)
            {
                SoundCueItem cueItem = FindSoundCue(soundName);
                if (cueItem != null)
                {
                    return cueItem.Cue.IsPaused;
                }
            }

            return false;
        }
        #endregion

        #region IMusicService Members
        /// <summary>
        /// Plays music. Please note that if xact cue with specified cue name does not exist in sound bank
        /// the current music is stopped and released.
        /// </summary>
        /// <param name="musicName">A name of XACT Music Cue</param>
        public void PlayMusic(string musicName)
        {
            Cue cue = _soundBank.GetCue(musicName);
            if (cue != null)
            {
                // The old music is stopped as StopMusic stops it and queued for disposal through
                // the sound list.
                if (_currentMusic != null)
                {
                    _currentMusic.Cue.Stop(AudioStopOptions.AsAuthored);
                    lock (_cueSoundItems)
                    {
                        _cueSoundItems.Add(new SoundCueItem(_currentMusic.Cue, null, null));
                    }
                }
                _currentMusic = new MusicItem(cue);
                _currentMusic.Cue.Play();
            }
            else
            {
                // A name missing from the sound bank stops and disposes the current music at once
                // and leaves no music selected.
                if (_currentMusic != null)
                {
                    ReleaseCue(_currentMusic.Cue);
                    _currentMusic = null;
                }
            }
        }
        /// <summary>Return whether the current music is playing.</summary>
        /// <returns>True if a cue is playing otherwise false</returns>
        public bool IsMusicPlaying()
        {
            return _currentMusic != null && _currentMusic.Cue.IsPlaying;
        }

        /// <summary>Stops playing Music as authored</summary>
        public void StopMusic()
        {
            if (_currentMusic != null)
            {
                // AsAuthored lets the cue play its authored ending; the queued item is disposed by
                // Update once the cue stops.
                _currentMusic.Cue.Stop(AudioStopOptions.AsAuthored);

                lock (_cueSoundItems)
                {
                    _cueSoundItems.Add(new SoundCueItem(_currentMusic.Cue, null, null));
                }

                _currentMusic = null;
            }
        }
        /// <summary>Changes pause state of the music.</summary>
        /// <param name="pause">True if we should pause, false is we should resume playing.</param>
        public void SetMusicPause(bool pause)
        {
            // The stored flag avoids pausing twice or resuming music that is not paused.
            if (_currentMusic != null && (pause != _currentMusic.Paused))
            {
                if (pause)
                {
                    _currentMusic.Cue.Pause();
                }
                else
                {
                    _currentMusic.Cue.Resume();
                }
                _currentMusic.Paused = pause;
            }
        }
        /// <summary>
        /// Returns whether music is on pause
        /// </summary>
        /// <returns>True is music has been paused, otherwise false</returns>
        public bool IsMusicPaused()
        {
            return _currentMusic != null && _currentMusic.Paused;
        }
        #endregion

        #region IVolumeControl Members
        /// <summary>
        /// Get volume for category.
        /// </summary>
        /// <param name="categoryName">A name of category to get volume for</param>
        /// <returns>Volume for a category</returns>
        public float GetVolume(string categoryName)
        {
            // An unknown category is recorded with volume 0 and returns 0; the audio engine's own
            // category volume is not changed.
            if (!_categoryVolumes.ContainsKey(categoryName))
            {
                _categoryVolumes[categoryName] = 0;
            }
            return _categoryVolumes[categoryName];
        }

        /// <summary>
        /// Sets volume for category.
        /// </summary>
        /// <param name="categoryName">A name of category to set volume for.</param>
        /// <param name="volume">Volume value</param>
        public void SetVolume(string categoryName, float volume)
        {
            // The value is stored so UpdateSoundVolumes can reapply every category later.
            SetVolumeInternal(categoryName, volume);
            _categoryVolumes[categoryName] = volume;
        }
        #endregion

        #region Private helpers
        /// <summary>Finds sound by its name in a collection of sounds</summary>
        /// <param name="soundName">Full path and name xact cue file</param>
        /// <returns>A sound object if sounds have been found, otherwise null</returns>
        private SoundCueItem FindSoundCue(string soundName)
        {
            SoundCueSearchPredicate condition = new SoundCueSearchPredicate(soundName);
            return _cueSoundItems.Find(condition.Predicate);
        }
        /// <summary>
        /// Updates in-game sounds according to new volume settings
        /// </summary>
        /// <param name="categoryName">A name of XACT wavebank category to set volume</param>
        /// <param name="volume">A desired value of volume</param>
        private void SetVolumeInternal(string categoryName, float volume)
        {
            // Requires Load to have run; the category name must exist in the XACT project.
            _audioEngine.GetCategory(categoryName).SetVolume(volume);
        }

        /// <summary>
        /// Lets SoundBank to stop playing a sound and release the allocated resources.
        /// </summary>
        /// <param name="cue">A Cue object of a played sound</param>
        private void ReleaseCue(Cue cue)
        {
            // Skipped for null or already-disposed cues so music released here is not disposed
            // twice.
            if(cue != null && !cue.IsDisposed)
            {
                cue.Stop(AudioStopOptions.Immediate);
                cue.Dispose();
            }
        }
        /// <summary>
        /// Updates current sound volume
        /// </summary>
        private void UpdateSoundVolumes()
        {
            foreach (KeyValuePair<string, float> item in _categoryVolumes)
            {
                SetVolumeInternal(item.Key, item.Value);
            }
        }
        #endregion //Private helpers

        #region Private Data

        private string _audioEnginePath;
        private string _soundBankPath;
        private string _waveBankPath;

        AudioEngine _audioEngine;
        SoundBank _soundBank;
        WaveBank _waveBank;

        /// <summary>A store of current categories volumes</summary>
        Dictionary<string, float> _categoryVolumes;
        /// <summary>A list of currently played sounds</summary>
        List<SoundCueItem> _cueSoundItems;
        /// <summary>A music cue item that is playing at the current moment</summary>
        MusicItem _currentMusic;

        /// <summary>A reference to Fensavex Framework event service implementation</summary>
        IEventService _eventService;
        #endregion //Private Data
    }
}
