/*
 * Decides whether mouse input at a screen position is blocked. The public counter
 * GenericObstructors blocks everything while it is above zero. Otherwise named rules are checked,
 * each comparing one mouse coordinate against a fraction of the screen size, and any match blocks.
 * EvaluateIsBlocked caches its answer per frame, and Reset clears both the rules and that cache.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CustomClasses
{
    internal static class NguiInputBlocker
    {
        /// <summary>
        /// Callers raise this to block all input and lower it to release it; Reset does not clear
        /// it.
        /// </summary>
        public static int GenericObstructors = 0;

        public enum RuleType
        {
            HeightGreaterThan,
            HeightLesserThan,
            WidthGreaterThan,
            WidthLesserThan,
            /// <summary>
            /// AllwaysBlocked, like any value without a case, falls to the default branch and
            /// blocks every position.
            /// </summary>
            AllwaysBlocked = int.MaxValue - 1,
        }
        class Rule
        {
            private RuleType _type;
            private float _ratio;

            public Rule(RuleType type, float ratio)
            {
                _type = type;
                _ratio = ratio;
            }

            internal bool EvaluateIsBlocked(Vector3 position)
            {
                switch (_type)
                {
                    case RuleType.HeightGreaterThan:
                    {
                        // Example: with Screen.height 1080 and ratio 0.9, positions above y 972
                        // are blocked.
                        float heightMax = Screen.height * _ratio;
                        return position.y > heightMax;
                    }
                    case RuleType.HeightLesserThan:
                    {
                        float heightMin = Screen.height * _ratio;
                        return position.y < heightMin;
                    }
                    case RuleType.WidthGreaterThan:
                    {
                        float widthMin = Screen.width * _ratio;
                        return position.x > widthMin;
                    }
                    case RuleType.WidthLesserThan:
                    {
                        float widthMax = Screen.width * _ratio;
                        return position.x < widthMax;
                    }
                    default:
                        return true;
                }
            }
        }

        private static int _lastCheckedFrame = -1;
        private static bool _thisFrameResult = false;

        private static Dictionary<string, Rule> _ownerToRuleDict = new Dictionary<string, Rule>();

        public static void AddRule(RuleType ruleType, float screenRatio, string ruleIdentifier)
        {
            var newRule = new Rule(ruleType, screenRatio);
            // Indexer assignment replaces any rule already stored under the same identifier.
            _ownerToRuleDict[ruleIdentifier] = newRule;
        }

        public static void RemoveRule(string ruleIdentifier)
        {
            if (_ownerToRuleDict.ContainsKey(ruleIdentifier))
            {
                _ownerToRuleDict.Remove(ruleIdentifier);
            }
        }

        internal static void Reset()
        {
            // -1 never matches Time.frameCount, so the next call re-evaluates.
            _lastCheckedFrame = -1;
            _ownerToRuleDict.Clear();
        }

        internal static bool EvaluateIsBlocked(Vector3 mousePosition)
        {
            int framesSinceLastCheck = Time.frameCount;
            // Only the first call in a frame evaluates; later calls in that frame return its
            // result even for a different position.
            if (_lastCheckedFrame == framesSinceLastCheck)
            {
                return _thisFrameResult;
            }

            _lastCheckedFrame = framesSinceLastCheck;
            _thisFrameResult = EvaluateIsBlocked_Internal(mousePosition);
            return _thisFrameResult;
        }

        private static bool EvaluateIsBlocked_Internal(Vector3 mousePosition)
        {
            if (GenericObstructors > 0)
                return true;

            if (_ownerToRuleDict == null || _ownerToRuleDict.Count == 0)
                return false;

            foreach (var rule in _ownerToRuleDict)
            {
                Rule r = rule.Value;
                // Null rules are skipped, and the first rule that blocks ends the search.
                if (r != null && r.EvaluateIsBlocked(mousePosition))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
