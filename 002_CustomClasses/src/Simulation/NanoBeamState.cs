/*
 * Holds the state of one nano beam shot. The constructor gives each instance a new id from a
 * shared static counter. Equality compares only the id, lastShot and targetType, and the hash is
 * the id alone.
 */
namespace Simulation
{
	internal sealed class NanoBeamState
	{
		internal static readonly NanoBeamState EmptyState = new NanoBeamState{lastShot = true};

		private static short _lastId = short.MinValue;

		private int _id;

		public bool hitSomething;

		public bool hitSelf;

		public bool hitAlly;

		public bool hitCube;

		public bool firstShot;

		public bool lastShot;

		public TargetType targetType;

		public static bool operator ==(NanoBeamState lhs, NanoBeamState rhs)
		{
			// Both references are checked for null before any field is read, so comparing against
			// null never dereferences.
			bool flag = (object)lhs == null && (object)rhs == null;
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				bool flag2 = (object)lhs == null && (object)rhs != null;
				if (flag2)
				{
					result = false;
				}
				else
				{
					bool flag3 = (object)lhs != null && (object)rhs == null;
					if (flag3)
					{
						result = false;
					}
					else
					{
						// The hit flags and firstShot are ignored, so two states that differ only
						// in those still compare equal.
						bool flag4 = lhs._id != rhs._id;
						if (flag4)
						{
							result = false;
						}
						else
						{
							bool flag5 = lhs.lastShot != rhs.lastShot;
							if (flag5)
							{
								result = false;
							}
							else
							{
								bool flag6 = lhs.targetType != rhs.targetType;
								result = !flag6;
							}
						}
					}
				}
			}
			return result;
		}

		public static bool operator !=(NanoBeamState lhs, NanoBeamState rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object obj)
		{
			bool flag = !(obj is NanoBeamState);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				NanoBeamState nanoBeamState = (NanoBeamState)obj;
				// Uses the overloaded operator, so Equals and == always agree.
				result = (nanoBeamState == this);
			}
			return result;
		}

		public override int GetHashCode()
		{
			return this._id;
		}

		public NanoBeamState()
		{
			// In the default unchecked context the short counter wraps from 32767 to -32768, so
			// ids repeat after 65536 instances.
			this._id = NanoBeamState._lastId++;
		}
	}
}
