/*
 * Engine that collects IGameTimer views and switches them on when the game starts. _setVisible
 * records that start, so views added before it are set inactive and views added after it are
 * active at once. SetTime passes the time to every non-null view.
 */
namespace Simulation
{
    using Framework;
    using Framework.ES;
    using Svelto.DataStructures;
    using Svelto.IoC;
    using System;

    internal sealed class GameTimerPresenter : IInitialize, IEngine
    {
        private FasterList<IGameTimer> _views = new FasterList<IGameTimer>(2);
        private bool _setVisible;

        [Inject]
        public GameStartDispatcher gameStart { private get; set; }

        public void OnDependenciesInjected()
        {
            this.gameStart.Register(new Action(this.OnGameStart));
        }

        private void OnGameStart()
        {
            // The flag means a repeated game start event leaves the views as they are.
            if (!this._setVisible)
            {
                foreach (IGameTimer timer in this._views)
                {
                    timer.SetTimerActive(true);
                }
                this._setVisible = true;
            }
        }

        public void SetTime(float time)
        {
            this._views.ForEachNonNull<IGameTimer>(delegate (IGameTimer x) {
                x.SetTime(time);
            });
        }

        public Type[] AcceptedComponents()
        {
            return new Type[] { typeof(IGameTimer) };
        }

        public void Add(IComponent obj)
        {
            IGameTimer item = obj as IGameTimer;
            // A new view takes the current visibility before it joins the list.
            item.SetTimerActive(this._setVisible);
            this._views.Add(item);
        }

        public void Remove(IComponent obj)
        {
            this._views.Remove(obj as IGameTimer);
        }
    }
}
