/*
 * Carries networked physics events as byte payloads and applies received forces to the local
 * player's machine. PhysicsAddForceDependency decodes a force mode, the inflicting player, and a
 * compressed machine-local point and force. NetworkedForceApplier receives it through Inject and,
 * in Execute, turns the point into world space, scales the force by the lighter machine's mass and
 * applies it. PhysicsImpactDependency packs and unpacks an impacted player and a machine-local
 * point.
 */
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.NetPhysics
{
	internal sealed class PhysicsAddForceDependency : NetworkEvents.NetworkDependency
	{
		public Vector3 forcePointLocal;	//the point at where the force is being applied
		public Vector3 force;
		public ForceMode forceMode;
		/// <summary>
		/// -1 means no inflicting player, and the force is then applied without mass scaling.
		/// </summary>
		public int forceInflictorPlayerId = -1;

		public PhysicsAddForceDependency(byte[] data) : base(data)
		{

		}

		public override void Deserialise(byte[] data)
		{

			using (var reader = new ReadWrite.FastBinaryReader(data))
			{
				// Read order: one byte of mode, a 16-bit inflictor id, then three 16-bit values
				// each for the point and the force, 15 bytes in all.
				forceMode = (ForceMode)reader.ReadByte();
				forceInflictorPlayerId = reader.ReadInt16();

				var forcePoint = new DataCompressor.V3Compressed(reader.ReadInt16(), reader.ReadInt16(), reader.ReadInt16());// in MachineRelative space.
				forcePointLocal = DataCompressor.DecompressPosition(forcePoint, DataCompressor.CompressionType.MachineTarget);

				var forceDir = new DataCompressor.V3Compressed(reader.ReadInt16(), reader.ReadInt16(), reader.ReadInt16());
				force = DataCompressor.DecompressVector3(forceDir, DataCompressor.CompressionType.NetworkForce);
			}
		}
	}

	internal sealed class PhysicsImpactDependency : NetworkEvents.NetworkDependency
	{
		public int impactedPlayerId;
		public Vector3 impactPointLocal;

		public PhysicsImpactDependency(byte[] data) : base(data)
		{

		}
		public PhysicsImpactDependency(int _impactedPlayerId, Vector3 _impactPointLocal)
		{
			impactedPlayerId = _impactedPlayerId;
			impactPointLocal = _impactPointLocal;
		}

		public override byte[] Serialise()
		{
			using (var ms = new System.IO.MemoryStream())
			{
				using (var writer = new System.IO.BinaryWriter(ms))
				{
					// Written in the order Deserialise reads them: the player id as one byte, then
					// the three components of the compressed point.
					writer.Write((byte)impactedPlayerId);
					var impactPoint = DataCompressor.CompressPosition(impactPointLocal, DataCompressor.CompressionType.MachineTarget);
					writer.Write(impactPoint.x);
					writer.Write(impactPoint.y);
					writer.Write(impactPoint.z);

					return ms.ToArray();
				}
			}
		}

		public override void Deserialise(byte[] data)
		{
			using (var reader = new ReadWrite.FastBinaryReader(data))
			{
				impactedPlayerId = reader.ReadByte();
				var impactPoint = new DataCompressor.V3Compressed(reader.ReadInt16(), reader.ReadInt16(), reader.ReadInt16());// in MachineRelative space.
				impactPointLocal = DataCompressor.DecompressPosition(impactPoint, DataCompressor.CompressionType.MachineTarget);
			}
		}
	}

	internal sealed class NetworkedForceApplier : ICommand, IInjectableCommand
	{
		[Inject(true)]
		public RigidbodyDataContainer rbContainer { private get; set; }
		[Inject(true)]
		public PlayerTeamsContainer teamsContainer { private get; set; }

		PhysicsAddForceDependency _dependency;

		public ICommand Inject<T>(T dependency)
		{
			// A dependency of any other type leaves _dependency null.
			_dependency = dependency as PhysicsAddForceDependency;
			return this;
		}

		public void Execute()
		{
			if(!teamsContainer.OwnIdIsRegistered())
			{
				Utility.Console.LogWarning("Own ID not registered but received networked force event, skipping...");
				return;
			}

			Utility.Console.Log($"Applying networked force: {_dependency.force} {_dependency.forceMode}");
			var targRb = rbContainer.GetRigidBodyData(TargetType.Player, teamsContainer.localPlayerId);
			var forcePoint = targRb.transform.TransformPoint(_dependency.forcePointLocal);
			if(_dependency.forceInflictorPlayerId != -1)
			{
				var rb = rbContainer.GetRigidBodyData(TargetType.Player, _dependency.forceInflictorPlayerId);

				// Example: an inflictor of mass 2 and a target of mass 5 multiply the decoded
				// force by 2.
				var lower = Mathf.Min(rb.mass, targRb.mass);
				_dependency.force *= lower;
			}
			var mode = _dependency.forceMode;
			// Only Impulse is applied. Half acts at the hit point, which can add spin, and half
			// through the centre of mass. Other modes are logged but not applied.
			if(mode == ForceMode.Impulse)
			{
				targRb.AddForceAtPosition(_dependency.force * .5f, forcePoint, _dependency.forceMode);
				targRb.AddForce(_dependency.force *.5f ,_dependency.forceMode);
			}            
		}
	}
}
