/*
 * Empty MonoBehaviour that serves as the non-generic base of UnityRoot<T>.
 */
using UnityEngine;

namespace Svelto.IoC
{
	public class UnityRoot:MonoBehaviour
	{
	}
}
