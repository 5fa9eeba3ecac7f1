/*
 * Command that applies a player modifier by passing the dependency's player id, modifier id,
 * reference name and value to the injected modifier container.
 */
namespace CustomClasses
{
    using Simulation;
    using Svelto.Command;
    using Svelto.IoC;

    internal sealed class PlayerModifierSetClientCommand : ICommand, IInjectableCommand
    {
        private PlayerModifierSetDependency _dependency;

        #region Injection

        [Inject(true)]
        public PlayerModifierContainer modifierContainer { private get; set; }

        #endregion

        #region ICommand

        /// <summary>
        /// Returns the command itself so Inject and Execute can be chained; a dependency of another
        /// type is stored as null.
        /// </summary>
        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as PlayerModifierSetDependency;

            return this;
        }

        public void Execute()
        {
            modifierContainer.SetModifier(
                _dependency.playerId,
                _dependency.modifierId,
                _dependency.referenceName,
                _dependency.value);
        }

        #endregion // ICommand
    }
}
