/*
 * Lists the cubes a robot is missing, sorted by count, in pooled rows cloned from a hidden
 * template. Initialize must run before Populate, because new rows are built through the stored
 * factory, and before either button, because their handlers call the stored callbacks. Each
 * Populate recycles every row from the previous call, so the view can be refilled any number of
 * times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomClasses;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace CustomClasses.UI.Mothership
{
    /// <summary>
    /// Per-cube input to Populate; isUnlocked picks between the normal and the locked row style.
    /// </summary>
    internal class MissingCubesElementData
    {
        public CubeTypeID? cubeTypeId;
        public readonly string displayName;
        public readonly int missingCount;
        public readonly Sprite sprite;
        public readonly bool isUnlocked;

        public MissingCubesElementData(CubeTypeID? cubeTypeId, string displayName, int missingCount, Sprite sprite, bool isUnlocked)
        {
            this.cubeTypeId = cubeTypeId;
            this.displayName = displayName;
            this.missingCount = missingCount;
            this.sprite = sprite;
            this.isUnlocked = isUnlocked;
        }
    }

    class MissingCubesErrorScreenView : MonoBehaviour
    {
        [SerializeField]
        private int _maxDisplayedElements = 8;

        [SerializeField]
        internal Text titleLabel;

        [SerializeField]
        private MissingCubesErrorScreenElement _template;

        private Action _onOkClicked;
        private Action<IEnumerable<MissingCubesElementData>> _onDepotClicked;
        private IGameObjectFactory _gameObjectFactory;

        private readonly Queue<MissingCubesErrorScreenElement> _recycledElementPool =
            new Queue<MissingCubesErrorScreenElement>();

        private readonly FasterList<MissingCubesErrorScreenElement> _usedElements =
            new FasterList<MissingCubesErrorScreenElement>();

        private IEnumerable<MissingCubesElementData> _data;

        void Awake()
        {
            // The template stays hidden and is used only as the clone source and as the anchor for
            // row positions.
            _template.gameObject.SetActive(false);
        }

        internal void Initialize(Action onOkClicked, Action<IEnumerable<MissingCubesElementData>> onDepotClicked, IGameObjectFactory goFactory)
        {
            _onOkClicked = onOkClicked;
            _onDepotClicked = onDepotClicked;
            _gameObjectFactory = goFactory;
        }

        internal void Populate(FasterList<MissingCubesElementData> allData)
        {
            // Every row from the last fill is hidden and queued for reuse before anything new is
            // shown.
            foreach (var element in _usedElements)
            {
                element.gameObject.SetActive(false);
                this._recycledElementPool.Enqueue(element);
            }
            this._usedElements.Clear();

            // OrderByDescending is deferred, so _data re-sorts allData each time it is enumerated,
            // including when the depot button later passes it on.
            _data = allData.OrderByDescending(x => x.missingCount);

            var i = 0;
            var isOutOfBounds = false;
            foreach (var missingCube in _data)
            {
                try
                {
                    var instance = GetFreeElement();
                    var instanceTransform = instance.transform;

                    // Once the limit has been reached, the next row becomes a summary. With a
                    // limit of 8 and 12 entries, the row at index 8 reads 'And 4 more Cube Types.'
                    // and the loop stops after it.
                    if (isOutOfBounds)
                    {
                        instance.SetOutOfBounds(allData.Count - i);
                    }
                    else if (!missingCube.isUnlocked)
                    {
                        instance.SetCubeLocked(missingCube.sprite, missingCube.displayName, missingCube.missingCount);
                    }
                    else
                    {
                        instance.SetCube(missingCube.sprite, missingCube.displayName, missingCube.missingCount);
                    }

                    var localPosition = _template.transform.localPosition;
                    // Rows stack downward from the template. With a height of 40, row 3 sits 120
                    // units below it.
                    localPosition.y -= instance.height * i;
                    instanceTransform.localPosition = localPosition;

                    instance.gameObject.SetActive(true);

                    this._usedElements.Add(instance);
                }
                catch (Exception e)
                {
                    // A failing row is logged and skipped, but i still advances below, so later
                    // rows keep their positions.
                    Utility.Console.LogError(e);
                }

                i++;
                if (isOutOfBounds)
                    break;

                // When the list is exactly one entry longer than the limit, the extra cube is
                // shown in full instead of a summary reading 'And 1 more'. With a limit of 8, nine
                // entries give nine cube rows.
                if (i >= this._maxDisplayedElements && allData.Count != this._maxDisplayedElements + 1)
                    isOutOfBounds = true;
            }
        }

        private MissingCubesErrorScreenElement CreateNewElement()
        {
            var newGo = _gameObjectFactory.Build(this._template.gameObject);

            // The clone is active while it is reparented under the template's parent and its
            // component is fetched. It is then deactivated, so it stays hidden until Populate
            // fills and places it.
            newGo.SetActive(true);
            newGo.transform.SetParent(_template.transform.parent);
            
            var comp = newGo.GetComponent<MissingCubesErrorScreenElement>();
            newGo.SetActive(false);

            return comp;
        }

        private MissingCubesErrorScreenElement GetFreeElement()
        {
            if (_recycledElementPool.Count == 0)
                return this.CreateNewElement();
            return this._recycledElementPool.Dequeue();
        }

        public void OnClickOK()
        {
            try
            {
                _onOkClicked();
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
            }
        }

        public void OnClickDepot()
        {
            try
            {
                // Passes the sorted sequence from the latest Populate, or null if Populate has not
                // run yet.
                _onDepotClicked(_data);
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
            }
        }
    }
}
