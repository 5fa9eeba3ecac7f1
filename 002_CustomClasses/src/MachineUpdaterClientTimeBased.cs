/// <summary>
/// Replays recorded machine motion on a client by running its own playback clock and sampling a
/// timestamped history buffer at that clock. The clock starts at the server time given to the
/// constructor, and Tick adds frame time to it. Once at least 20 frames carry non-negative
/// timestamps, FixedTick pulls the clock back inside the buffered range, writes interpolated
/// positions and rotations into the rigidbodies of the shared list, and then sets the shared weapon
/// raycast's target point. GetTimeScaleModifier compares the spacing of the buffered frames with
/// the network send interval.
/// </summary>
internal sealed class MachineUpdaterClientTimeBased : IMachineUpdater {
	private int _owner = -1; 
	private PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame> _machineHistory = null; 
	private System.Collections.Generic.List<RBEntity> _rbData = null; 
	private WeaponRaycast _weaponRaycast = null; 
	/// <summary>
	/// Playback clock in the same units as the frame timestamps.
	/// </summary>
	private float _currentTime = 0f; 

	public MachineUpdaterClientTimeBased (int owner, PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame> machineHistory, System.Collections.Generic.List<RBEntity> rbData, WeaponRaycast weaponRaycast, IServerTimeClient serverTime){
		this._owner = owner; 
		this._machineHistory = machineHistory; 
		this._rbData = rbData; 
		this._weaponRaycast = weaponRaycast; 
		this._currentTime = serverTime.time; 
	}


	public void SetPing (float ping){
	}

	public void OnEnable (){
	}

	public float GetCurrentTime (){
		return this._currentTime; 
	}

	/// <summary>
	/// Negative timestamps mark slots that are not counted here or in the earliest and latest
	/// searches.
	/// </summary>
	private int PopulatedStateCount (){
		int c = 0; 
		for (int i = this._machineHistory.GetStateCount(), j = 0; j != i; j = (j + 1)) {
			PlayerMachineMotionHistoryFrame s = this._machineHistory.GetState(j); 
			if ((s.timeStamp >= 0)) {
				c = (c + 1); 
			}
		}
		return c; 
	}

	/// <summary>
	/// Scans every slot for the frame with the largest timestamp at or below time and the one with
	/// the smallest timestamp above it. If only one side is found, its position is returned
	/// unchanged. If neither is found, the zero vector is returned. Example: frames at 1.0 and 1.2
	/// with time 1.1 give t 0.5, which is scaled to 0.625 before Lerp; Lerp clamps its factor to
	/// the range 0 to 1.
	/// </summary>
	private UnityEngine.Vector3 GetPositionAtTime (int rbId, float time){
		float nextTime = float.MaxValue; 
		float prevTime = float.MinValue; 
		PlayerMachineMotionHistoryFrame prevFrame = null; 
		PlayerMachineMotionHistoryFrame nextFrame = null; 
		for (int i = this._machineHistory.GetStateCount(), j = 0; j < i; j = (j + 1)) {
			PlayerMachineMotionHistoryFrame s = this._machineHistory.GetState(j); 
			if (s.timeStamp > time && s.timeStamp < nextTime) {
				nextFrame = s; 
				nextTime = s.timeStamp;
			}
			if (s.timeStamp <= time && s.timeStamp > prevTime) {
				prevFrame = s; 
				prevTime = s.timeStamp;
			}
		}
		// When one side is missing, its time is still float.MaxValue or float.MinValue, so t has
		// no useful value. It is only used after both frames have been found.
		float t = (time - prevTime) / (nextTime - prevTime); 
		if (prevFrame == null && nextFrame != null) {
			return nextFrame.rbStates[rbId].position;
		}
		if (prevFrame != null && nextFrame == null) {
			return prevFrame.rbStates[rbId].position;
		}
		if (nextFrame == null && prevFrame == null) {
			return UnityEngine.Vector3.zero;
		}
		return UnityEngine.Vector3.Lerp(prevFrame.rbStates[rbId].position, nextFrame.rbStates[rbId].position, t * 1.25f);
	}

	private UnityEngine.Quaternion GetRotationAtTime (int rbId, float time){
		float nextTime = float.MaxValue; 
		float prevTime = float.MinValue; 
		PlayerMachineMotionHistoryFrame prevFrame = null; 
		PlayerMachineMotionHistoryFrame nextFrame = null; 
		for (int i = this._machineHistory.GetStateCount(), j = 0; j < i; j = (j + 1)) {
			PlayerMachineMotionHistoryFrame s = this._machineHistory.GetState(j); 
			if (s.timeStamp > time && s.timeStamp < nextTime) {
				nextFrame = s; 
				nextTime = s.timeStamp;
			}
			if (s.timeStamp <= time && s.timeStamp > prevTime) {
				prevFrame = s; 
				prevTime = s.timeStamp;
			}
		}
		float t = (time - prevTime) / (nextTime - prevTime); 
		if (prevFrame == null && nextFrame != null) {
			return nextFrame.rbStates[rbId].rotation;
		}
		if (prevFrame != null && nextFrame == null) {
			return prevFrame.rbStates[rbId].rotation;
		}
		if (nextFrame == null && prevFrame == null) {
			return UnityEngine.Quaternion.identity;
		}
		// Slerp clamps t to the range 0 to 1, and rotation uses t without the scaling that
		// position applies.
		return UnityEngine.Quaternion.Slerp(prevFrame.rbStates[rbId].rotation, nextFrame.rbStates[rbId].rotation, t);
	}

	private UnityEngine.Vector3 GetWeaponAimAtTime (float time){
		float nextTime = float.MaxValue; 
		float prevTime = float.MinValue; 
		PlayerMachineMotionHistoryFrame prevFrame = null; 
		PlayerMachineMotionHistoryFrame nextFrame = null; 
		for (int i = this._machineHistory.GetStateCount(), j = 0; j < i; j = (j + 1)) {
			PlayerMachineMotionHistoryFrame s = this._machineHistory.GetState(j); 
			if (s.timeStamp > time && s.timeStamp < nextTime) {
				nextFrame = s; 
				nextTime = s.timeStamp;
			}
			if (s.timeStamp <= time && s.timeStamp > prevTime) {
				prevFrame = s; 
				prevTime = s.timeStamp;
			}
		}
		float t = (time - prevTime) / (nextTime - prevTime); 
		if (prevFrame == null && nextFrame != null) {
			return nextFrame.weaponRaycast.targetPoint;
		}
		if (prevFrame != null && nextFrame == null) {
			return prevFrame.weaponRaycast.targetPoint;
		}
		if (nextFrame == null && prevFrame == null) {
			return UnityEngine.Vector3.zero;
		}
		// With the factor doubled, any time at or past the midpoint between two frames yields the
		// later frame's target point, because Lerp clamps at 1.
		return UnityEngine.Vector3.Lerp(prevFrame.weaponRaycast.targetPoint, nextFrame.weaponRaycast.targetPoint, t * 2);
	}

	private float GetEarliestStateTime (){
		float earliest = float.MaxValue; 
		bool found = false; 
		for (int i = this._machineHistory.GetStateCount(), j = 0; j < i; j = (j + 1)) {
			PlayerMachineMotionHistoryFrame s = this._machineHistory.GetState(j); 
			if ((s.timeStamp >= 0) && s.timeStamp < earliest) {
				earliest = s.timeStamp; 
				found = true;
			}
		}
		if (found) {
			return earliest;
		}
		// -1 means that no populated frame exists.
		return -1f;
	}

	private float GetLatestStateTime (){
		float latest = float.MinValue; 
		bool found = false; 
		for (int i = this._machineHistory.GetStateCount(), j = 0; j < i; j = (j + 1)) {
			PlayerMachineMotionHistoryFrame s = this._machineHistory.GetState(j); 
			if ((s.timeStamp >= 0) && s.timeStamp > latest) {
				latest = s.timeStamp; 
				found = true;
			}
		}
		if (found) {
			return latest;
		}
		return -1f;
	}

	public void Tick (float deltaTime){
		// The clock has no bound here; FixedTick moves it back into the buffered range.
		this._currentTime = (this._currentTime + deltaTime);
	}

	public float GetTimeScaleModifier (){
		float modifier = 1f; 
		float latestState = this.GetLatestStateTime(); 
		float earliestState = this.GetEarliestStateTime(); 
		int populatedStateCount = this.PopulatedStateCount(); 
		float span = (latestState - earliestState); 
		// With fewer than two populated frames, or a span of 0.001 or less, the result stays at 1.
		if (span > 0.001f && populatedStateCount > 1) {
			// Example: 20 populated frames spanning 10.0 to 11.0 give 0.05. With a sendRate of 20
			// the send interval is also 0.05, so the modifier is 1. Wider spacing between frames
			// gives a value above 1.
			float averageInterval = span / populatedStateCount; 
			float intervalInSeconds = 1f / UnityEngine.Network.sendRate; 
			modifier = (averageInterval / intervalInSeconds);
		}
		return modifier;
	}

	public void FixedTick (float deltaTime){
		if (this._machineHistory == null || this._rbData == null) {
			return;
		}
		float latestState = this.GetLatestStateTime(); 
		float earliestState = this.GetEarliestStateTime(); 
		// Below 20 populated frames nothing is applied, and the rigidbodies keep their current
		// state.
		if (this.PopulatedStateCount() < 20) {
			return;
		}
		// Playback time outside the buffered range is reset to earliestState + 1, or to the middle
		// of the range when it spans less than two seconds, whichever side it left by.
		if (this._currentTime > latestState) {
			// Example: with earliest 10 and latest 11, the clock becomes 10.5. With earliest 10
			// and latest 15, it becomes 11.
			this._currentTime = (earliestState + UnityEngine.Mathf.Min(1f, (latestState - earliestState) * 0.5f));
		}
		if (this._currentTime < earliestState) {
			this._currentTime = (earliestState + UnityEngine.Mathf.Min(1f, (latestState - earliestState) * 0.5f));
		}
		int num = 0; 
		// num indexes each frame's rbStates and advances only for entries that have a rigidbody.
		// Entries without one are skipped and take no state slot.
		foreach (RBEntity rBEntity in this._rbData) {
			if (!(rBEntity.rigidBody == null)) {
				UnityEngine.Vector3 positionAtTime = this.GetPositionAtTime(num, this._currentTime); 
				UnityEngine.Quaternion rotationAtTime = this.GetRotationAtTime(num, this._currentTime); 
				if (!rBEntity.rigidBody.isKinematic) {
					rBEntity.rigidBody.MovePosition(positionAtTime);
					rBEntity.rigidBody.MoveRotation(rotationAtTime);
				} else {
					rBEntity.rigidBody.position = positionAtTime;
					rBEntity.rigidBody.rotation = rotationAtTime;
				}
				num++;
			}
		}
		// Aim is sampled from the same clock value as the body poses, after all the bodies have
		// been moved.
		this._weaponRaycast.targetPoint = this.GetWeaponAimAtTime(this._currentTime);
	}
}
