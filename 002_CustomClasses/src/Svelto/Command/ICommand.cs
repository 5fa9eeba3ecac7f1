namespace Svelto.Command
{
	public interface ICommand
	{
		void Execute();
	}
}
