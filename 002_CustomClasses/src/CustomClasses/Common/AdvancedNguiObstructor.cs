/*
 * Declares a class with no fields, methods or behavior of its own.
 */
using UnityEngine;

namespace CustomClasses.Common
{
    class AdvancedNguiObstructor
    {
    }

}
