/*
 * Sends a hotbar layout to the web service as a message holding the id count followed by each
 * optional cube id, then marks itself done once a reply is parsed. Inject must supply the ids
 * before the base service builds the message, and completion reports true to every OnComplete
 * listener.
 */
namespace CustomClasses.Hotbar.ServiceLayer;

using System;
using Services.Web;
using PlayerIOClient;
using Svelto.Tasks;

internal sealed class SaveCubeHotbarLayout : BaseService, IAbstractTask, ISaveCubeHotbarLayout
{
	public bool isDone { get; private set; }
	public float progress { get; private set; }

	Action<bool> _onComplete;

	public SaveCubeHotbarLayout() : base(StringCode.CUBE_HOTBAR_SAVE_ERROR)
	{
	}

	public IAbstractTask OnComplete(Action<bool> action)
	{
		// Callbacks accumulate with +=, and returning this allows chained setup.
		_onComplete += action;

		return this;
	}

	CubeTypeID?[] _ids;

	public void Inject(CubeTypeID?[] dependency)
	{
		_ids = dependency;
	}

	protected override Message SetupMessage()
	{
		var message = Message.Create(WebServices.SaveCubeHotbarLayout);
		message.Add(_ids.Length);

		for (int i = 0; i < _ids.Length; i++)
		{
			CubeTypeID? id = _ids[i];
			message.Add(id);
		} 

		return message;
	}

	protected override void ParseData(Message mex)
	{
		TaskComplete();
	}

	void TaskComplete()
	{
		isDone = true;
		progress = 1.0f;
		_onComplete?.Invoke(true);
	}
}
