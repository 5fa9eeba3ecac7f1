/*
 * Command that removes, for the player named in its dependency, the modifier registered under the
 * given reference name from the injected modifier container.
 */
namespace CustomClasses
{
    using Simulation;
    using Svelto.Command;
    using Svelto.IoC;

    internal sealed class PlayerModifierRemoveClientCommand : ICommand, IInjectableCommand
    {
        private PlayerModifierRemoveDependency _dependency;

        #region Injection

        [Inject(true)]
        public PlayerModifierContainer modifierContainer { private get; set; }

        #endregion

        #region ICommand

        /// <summary>
        /// Must run before Execute, which reads the stored dependency; a dependency of another type
        /// is stored as null.
        /// </summary>
        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as PlayerModifierRemoveDependency;

            return this;
        }

        public void Execute()
        {
            modifierContainer.RemoveModifier(_dependency.playerId, _dependency.referenceName);
        }

        #endregion // ICommand
    }
}
