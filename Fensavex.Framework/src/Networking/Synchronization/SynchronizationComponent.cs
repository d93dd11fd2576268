/*
 * A game component that forwards per-frame updates and synchronization calls to a sync algorithm
 * that exists only between BeginGame and EndGame. Outside that span every call does nothing, and
 * IsSynchronizationPending reports false. BeginGame gets the algorithm from the factory for the
 * given helper. EndGame disposes it if it is disposable and clears it. OnHostChanged rebuilds the
 * algorithm when the current one no longer reports itself proper.
 */
using System;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Networking.Synchronization
{
    public class SynchronizationComponent : GameComponent, ISynchronizationService
    {
        private ISyncAlgorithm _syncAlgorithm;

        public SynchronizationComponent(Game game)
            : base(game)
        {
            _syncAlgorithm = null;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (_syncAlgorithm != null)
            {
                _syncAlgorithm.Update(gameTime);
            }

            base.Update(gameTime);
        }

        #region ISynchronizationService interface
        public void BeginSynchronization()
        {
            if (_syncAlgorithm != null)
            {
                _syncAlgorithm.BeginSynchronization();
            }
        }

        public void BreakSynchronization()
        {
            if (_syncAlgorithm != null)
            {
                _syncAlgorithm.BreakSynchronization();
            }
        }

        public bool IsSynchronizationPending()
        {
            if (_syncAlgorithm == null)
                return false;
            
            return _syncAlgorithm.IsSyncPending();
        }

        public void BeginGame(ISynchronizationHelper helper)
        {
            // Disposal happens only in EndGame, so the expected order is BeginGame, then EndGame
            // before the next BeginGame.
            _syncAlgorithm = SyncAlgorithmFactory.GetSyncAlgorithm(helper);
        }

        public void EndGame()
        {
            // as yields null for an algorithm without IDisposable, which is then only dropped.
            IDisposable disposable = _syncAlgorithm as IDisposable;

            if (disposable != null)
            {
                disposable.Dispose();
            }

            _syncAlgorithm = null;
        }

        public bool OnHostChanged(ISynchronizationHelper helper)
        {
            // Must be called between BeginGame and EndGame, since _syncAlgorithm is used here
            // without a null check.
            bool isHostChanged = !_syncAlgorithm.IsProperAlgorithm();
            
            if (isHostChanged)
            {
                // EndGame runs first so the old algorithm is disposed before the factory builds
                // its replacement.
                EndGame();
                BeginGame(helper);
            }

            return isHostChanged;
        }
        #endregion
    }
}
