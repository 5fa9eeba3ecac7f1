/*
 * Builds and manages the hexagonal tech-tree grid. Injection subscribes to premium and unlock
 * events and starts three parallel loads: tree data, unlocked items and player level. When all
 * three finish, a coroutine lays out a start hex at (0,0), a button for each non-default node and
 * an empty hex for every other cell of their bounding box, yielding whenever its per-frame time
 * budget is spent. UpdateHexState picks each button's state and is re-run on unlocks, premium
 * changes, countdown expiry and refreshes. Zoom rescales the children about the panel centre, and
 * RetrieveTechTreeItem maps a world point back to a button using the same offset-column geometry.
 */
using Framework.ES;
using CustomClasses;
using CustomClasses.UI;
using Simulation;
using Svelto.Communication.SignalChain;
using Svelto.DataStructures;
using Svelto.IoC;
using Svelto.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mothership
{
    public sealed class TechTreeLayout : MonoBehaviour, IChainListener, IComponent, IInitialize, IInputComponent, IHandleMouseWheel
    {
        [Inject(true)]
        internal ICubeCatalog cubeCatalog { private get; set; }

        [Inject(true)]
        internal ITechTreeData techTreeData { private get; set; }

        [Inject(true)]
        internal IUnlockedItemsData unlockedItemsData { private get; set; }

        [Inject(true)]
        internal IGameObjectFactory gameObjectFactory { private get; set; }

        [Inject(true)]
        internal PremiumMembership premium { private get; set; }

        [Inject(true)]
        internal IRobotTier robotTier { private get; set; }

        [Inject(true)]
        internal SpecialItems specialItems { private get; set; }

        [Inject(true)]
        internal IPlayerLevel playerLevel { private get; set; }

        /// <summary>
        /// Seconds of building allowed per frame before yielding: the larger budget while the tree
        /// is shown, the smaller while it is hidden.
        /// </summary>
        private const float YIELD_TIME_FAST_TREE_BUILD = 0.05f;
        private const float YIELD_TIME_SLOW_TREE_BUILD = 0.015f;

        /// <summary>
        /// Static scratch list reused by every GetAdjacentCells call; each result must be fully
        /// consumed before the next call overwrites it.
        /// </summary>
        private static FasterList<Int3> _adjacentCells = new FasterList<Int3>();

        public GameObject cubeWidget;

        public GameObject panel;

        public GameObject deadHexTemplate;

        public GameObject startHexTemplate;

        public UISprite hexagonRadiusSprite;

        public UISprite hexagonSensibleAreaSprite;

        private UIPanel _panel;

        private float _hexRadius;

        private float _hSpacing;

        private float _vSpacing;

        private float _zoom = 1;

        /// <summary>
        /// Discrete zoom steps. Buttons and the wheel move one step at a time, clamped at both
        /// ends.
        /// </summary>
        private readonly float[] _zoomValues = new float[] { 0.5f, 0.7f, 1 };

        /// <summary>
        /// Index into _zoomValues. Awake sets it to the last entry, which matches the initial _zoom
        /// of 1.
        /// </summary>
        private int _curZoomLevelIndex = -1;

        private GameObject _loadingIcon;

        private GameObject _startHexagon;

        /// <summary>
        /// Holds only node buttons, keyed by grid location. The start hex and empty hexes are not
        /// stored, so lookups only ever find real nodes.
        /// </summary>
        private Dictionary<Int3, GameObject> _layout;

        /// <summary>
        /// Half the width of the sensitive-area sprite. A hit must fall inside a hexagon of this
        /// radius, which may be smaller than the layout radius.
        /// </summary>
        private float _hexSensitiveAreaRadius;

        private float _buildTreeYieldTime = YIELD_TIME_SLOW_TREE_BUILD;

        /// <summary>
        /// Set when BuildTechTreeLayout finishes. Until then, zoom is ignored and ShowTechTree only
        /// shows the loading dialog.
        /// </summary>
        private bool _isBuilt;

        /// <summary>
        /// Written once by WaitForPlayerLevelLoadedTask and compared with each node's minimum
        /// level.
        /// </summary>
        private uint _playerLevelValue;

        public void OnDependenciesInjected()
        {
            premium.onSubscriptionActivated += HandlePremiumMembershipActivated;
            premium.onSubscriptionExpired += HandlePremiumMembershipExpired;
            unlockedItemsData.OnNodesUnlocked += HandleOnNodesUnlocked;
            _layout = new Dictionary<Int3, GameObject>();

            // HandleTechTreeDataReady runs only after all three tasks complete, so the build sees
            // tree data, unlocks and player level together.
            var task = new ParallelTaskCollection();
            task.Add(techTreeData.CreateLoadDataServiceRequest() as ITask);
            task.Add(unlockedItemsData.CreateLoadDataServiceRequest() as ITask);
            task.Add(new WaitForPlayerLevelLoadedTask(playerLevel, this));

            task.onComplete += HandleTechTreeDataReady;
            TaskRunner.Instance.Run(task);
        }

        internal void RefreshTechTree()
        {
            // Node states are recomputed only after the unlocked-items data has been reloaded.
            unlockedItemsData.Refresh(() => 
            {
                RefreshAllNodesState();
            });
        }

        private void HandleOnNodesUnlocked(uint[] nodes)
        {
            // Each unlocked node is redrawn if its button exists yet, and then every neighbour is
            // redrawn, since an unlock can make neighbours unlockable.
            for (int i = 0; i < nodes.Length; ++i)
            {
                TechTreeNode techTreeNode = techTreeData.GetNode((CubeTypeID)nodes[i]);

                GameObject obj;
                if (_layout.TryGetValue(techTreeNode.gridLoc, out obj)) 
                {
                    UpdateHexState(techTreeNode, obj);
                }

                foreach (var item in techTreeNode.adjacentNodes)
                {
                    UpdateHexState(item, _layout[item.gridLoc]);
                }
            }
        }

        public void HandleWheel(float val)
        {
            // Positive wheel values zoom in, negative values zoom out, and zero does nothing.
            if (val > 0f)
            {
                HandleZoomInButton();
            }
            else if (val < 0f)
            {
                HandleZoomOutButton();
            }
        }

        public void Listen<T>(T message) 
        {
            if (message is ButtonType)
            {
                // Zoom button messages arrive as ButtonType values, so the switch compares their
                // integer value.
                switch (Convert.ToInt32(message))
                {
                    case (int)ButtonType.ZoomInButton:
                        HandleZoomInButton();
                        break;
                    case (int)ButtonType.ZoomOutButton:
                        HandleZoomOutButton();
                        break;
                }

                return;
            }

            // A button bubbles itself here when its premium countdown ends. Its node and
            // neighbours are re-evaluated, because the node may no longer need premium.
            if (message is TechTreeCubeButton)
            {
                TechTreeCubeButton button = (message as TechTreeCubeButton);
                TechTreeNode node = techTreeData.GetNode(button.type);
                UpdateHexState(node, button.gameObject);
                foreach (var item in node.adjacentNodes)
                {
                    UpdateHexState(item, _layout[item.gridLoc]);
                }
            }
        }

        private void OnDestroy()
        {
            premium.onSubscriptionActivated -= HandlePremiumMembershipActivated;
            premium.onSubscriptionExpired -= HandlePremiumMembershipExpired;
        }

        private void Awake()
        {
            _panel = panel.GetComponent<UIPanel>();
            // Flat-topped hexagon spacing: columns are 1.5 radii apart and rows √3 radii apart. A
            // 100-wide sprite gives r=50, with columns 75 apart and rows about 86.6 apart.
            _hexRadius = hexagonRadiusSprite.width * 0.5f;
            _hSpacing = 1.5f * _hexRadius;
            _vSpacing = TAN_60 * _hexRadius;
            _curZoomLevelIndex = _zoomValues.Length - 1;//default zoom
            _hexSensitiveAreaRadius = hexagonSensibleAreaSprite.width * 0.5f;
        }

        private void OnDisable()
        {
            // While hidden, the build keeps running with the smaller per-frame budget, and the
            // loading dialog is hidden with the screen.
            _buildTreeYieldTime = YIELD_TIME_SLOW_TREE_BUILD;
            if (_loadingIcon)
            {
                _loadingIcon.SetActive(false);
            }
        }

        private void Start()
        {
            cubeWidget.SetActive(false);
        }

        public void ShowTechTree()
        {
            // Showing the screen speeds up any unfinished build.
            _buildTreeYieldTime = YIELD_TIME_FAST_TREE_BUILD;
            if (_isBuilt == false)
            {
                // The dialog is created once and reused; BuildTechTreeLayout destroys it when the
                // build ends.
                if (_loadingIcon == null)
                {
                    _loadingIcon = gameObjectFactory.Build("FadeInLoadingDialog");
                    _loadingIcon.name = "Wait Tech Tree Layout";
                    _loadingIcon.GetComponent<GenericLoadingScreen>().text = "Building Tech Tree";
                }
                _loadingIcon.SetActive(true);
                return;
            }
            UpdateSlider();
        }

        public bool RetrieveTechTreeItem(Vector3 worldPosition, out TechTreeCubeButton techTreeItem)
        {
            techTreeItem = null;

            float hexRadius = _hexRadius * _zoom;
            float vSpacing = _vSpacing * _zoom;

            var panelCorners = _panel.worldCorners;
            // NGUI worldCorners 0 and 2 are the bottom-left and top-right corners, so points
            // outside the panel's rectangle never hit.
            if (worldPosition.x >= panelCorners[0].x &&
                worldPosition.x <= panelCorners[2].x &&
                worldPosition.y >= panelCorners[0].y &&
                worldPosition.y <= panelCorners[2].y)
            {
                Vector3 localPosition = transform.InverseTransformPoint(worldPosition);
                // Coordinates are made relative to the start hex. It sits at grid (0,0) and moves
                // with zoom, so the math below matches CalculateLocalPos scaled by _zoom.
                localPosition -= _startHexagon.transform.localPosition;

                float hSpacing_315 = 1.5f * hexRadius;
                float vSpacing_315 = vSpacing;

                // The int cast truncates toward zero, so the column offset differs on each side of
                // the origin. The resulting estimate may still be one column short, which the edge
                // tests below correct.
                float x = -hexRadius * 0.5f;
                if (localPosition.x < 0)
                    x = hexRadius;
                int xIndex = (int)((localPosition.x - x) / hSpacing_315);

                float offsetY = -vSpacing_315 * 0.5f;
                if (localPosition.y < 0)
                    offsetY = (vSpacing_315 * 0.5f);
                // Odd columns sit half a row higher, so their row boundaries shift by half a row.
                if ((xIndex & 1) != 0)
                    offsetY = offsetY + vSpacing_315 * 0.5f;
                // Example with r=50, zoom 1 and a point at (80,10) from the start hex:
                // xIndex=(int)(105/75)=1. Column 1 is odd, so offsetY is 0 and yIndex is 0. The
                // offset from that hex's centre (75,43.3) is (5,−33.3), which passes both edge
                // tests, so cell (1,0) is checked.
                int yIndex = -(int)((localPosition.y - offsetY) / vSpacing_315);

                Vector3 localPos = localPosition - CalculateLocalPos(new Int3(xIndex, yIndex, 0)) * _zoom;
                // The point lies beyond the lower-right slanted edge, so it belongs to the next
                // column's lower neighbour, which for an even column is one row down, as in
                // GetAdjacentCells.
                if (localPos.y < localPos.x * TAN_60 - TAN_60 * hexRadius)
                {
                    if ((xIndex & 1) == 0)
                    {
                        ++yIndex;
                    }

                    ++xIndex;
                }
                // The point lies beyond the upper-right edge; for an odd column that neighbour is
                // one row up.
                if (localPos.y > -localPos.x * TAN_60 + TAN_60 * hexRadius)
                {
                    if ((xIndex & 1) != 0)
                    {
                        --yIndex;
                    }

                    ++xIndex;
                }

                GameObject obj;
                if (_layout.TryGetValue(new Int3(xIndex, yIndex, 0), out obj))
                {
                    float sensitiveAreaRadius = _hexSensitiveAreaRadius * _zoom;
                    float vSensitiveAreaSpacing = SQRT_3 * _hexSensitiveAreaRadius * _zoom;
                    localPos = localPosition - CalculateLocalPos(new Int3(xIndex, yIndex, 0)) * _zoom;
                    // The final test uses the sensitive hexagon: flat top and bottom at half its
                    // height, plus four 60° edges. A point near the border between cells can
                    // therefore select nothing.
                    if (localPos.y <= vSensitiveAreaSpacing * 0.5f
                        && localPos.y >= -vSensitiveAreaSpacing * 0.5f
                        && localPos.y >= localPos.x * TAN_60 - TAN_60 * sensitiveAreaRadius
                        && localPos.y >= -localPos.x * TAN_60 - TAN_60 * sensitiveAreaRadius
                        && localPos.y <= -localPos.x * TAN_60 + TAN_60 * sensitiveAreaRadius
                        && localPos.y <= localPos.x * TAN_60 + TAN_60 * sensitiveAreaRadius)
                    {
                        techTreeItem = obj.GetComponent<TechTreeCubeButton>();
                    }
                }
            }
            // Also false when the cell holds no node, such as the start hex or an empty hex.
            return techTreeItem != null;
        }

        /// <summary>
        /// Re-evaluates every built button against current data; used on premium changes and after
        /// RefreshTechTree.
        /// </summary>
        private void RefreshAllNodesState()
        {
            var enumerator = _layout.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;

                GameObject gameObject = item.Value;
                TechTreeCubeButton techtreeItem = gameObject.GetComponent<TechTreeCubeButton>();
                TechTreeNode node = techTreeData.GetNode(techtreeItem.type);

                UpdateHexState(node, gameObject);
            }
        }

        #region Build Layout
        private void HandleTechTreeDataReady()
        {
            TaskRunner.Instance.Run(BuildTechTreeLayout());
        }

        /// <summary>
        /// Runs under TaskRunner and yields a frame whenever more than _buildTreeYieldTime seconds
        /// have passed since the last yield. The check runs once per grid cell, including empty
        /// ones.
        /// </summary>
        private IEnumerator BuildTechTreeLayout()
        {
            float startTime = Time.realtimeSinceStartup;

            // With no non-default nodes the bounds keep these start values, and the grid loops
            // below do not run.
            int xMinIndex = int.MaxValue;
            int xMaxIndex = int.MinValue;
            int yMinIndex = int.MaxValue;
            int yMaxIndex = int.MinValue;

            List<TechTreeNode> nodes = techTreeData.GetAllNodes();
            var nodesLayout = new Dictionary<Int3, TechTreeNode>();

            foreach (TechTreeNode node in nodes)
            {
                //None default cubes
                if (node.isDefault == false)
                {
                    Int3 index = node.gridLoc;

                    if (index.x < xMinIndex)
                        xMinIndex = index.x;

                    if (index.x > xMaxIndex)
                        xMaxIndex = index.x;

                    if (index.y < yMinIndex)
                        yMinIndex = index.y;

                    if (index.y > yMaxIndex)
                        yMaxIndex = index.y;

                    // Dictionary.Add throws if two non-default nodes share a grid location.
                    nodesLayout.Add(index, node);
                }
            }

            //creates hexagon at 0,0
            _startHexagon = CreateStartHexagon(new Int3(0, 0, 0));
            UpdateSlider();

            for (int xInd = xMinIndex; xInd < xMaxIndex + 1; ++xInd)
            {
                for (int yInd = yMinIndex; yInd < yMaxIndex + 1; ++yInd)
                {
                    TechTreeNode node;
                    if (nodesLayout.TryGetValue(new Int3(xInd, yInd, 0), out node))
                    {
                        // Adjacency is collected only from non-default nodes, so default nodes
                        // never count as unlocked neighbours.
                        var adjacentCells = GetAdjacentCells(node.gridLoc);

                        foreach (var adjacentCell in adjacentCells)
                        {
                            TechTreeNode adjacentNode;
                            if (nodesLayout.TryGetValue(adjacentCell, out adjacentNode))
                            {
                                node.adjacentNodes.Add(adjacentNode);
                            }
                        }
                        GameObject obj = CreateHexElement(node);
                        // The state is set right after the button is built and filled, so the
                        // state prefab reads complete data.
                        UpdateHexState(node, obj);
                        _layout.Add(node.gridLoc, obj);
                    }
                    else if (xInd != 0 || yInd != 0)
                    {
                        // Cell (0,0) gets no empty hex because the start hex already occupies it.
                        CreateDeadHex(new Int3(xInd, yInd, 0));
                    }

                    if ((Time.realtimeSinceStartup - startTime) > _buildTreeYieldTime)
                    {
                        startTime = Time.realtimeSinceStartup;
                        yield return null;
                    }
                }
            }

            // Build finished: the loading dialog is removed, and zoom plus ShowTechTree's scroll
            // update become available.
            if (_loadingIcon != null)
            {
                Destroy(_loadingIcon);
                _loadingIcon = null;
            }
            _isBuilt = true;
            yield return null;
        }
        #endregion

        #region util
        /// <summary>
        /// Offset-column neighbours. In adjacent columns, even columns touch rows y and y+1, while
        /// odd columns touch rows y−1 and y, because odd columns are drawn half a row higher. For
        /// (2,3) the neighbours are (2,2), (2,4), (1,3), (3,3), (1,4) and (3,4).
        /// </summary>
        private FasterList<Int3> GetAdjacentCells(Int3 cellIndices)
        {
            _adjacentCells.Clear();
            _adjacentCells.Add(new Int3(cellIndices.x, cellIndices.y - 1, cellIndices.z)); // -1
            _adjacentCells.Add(new Int3(cellIndices.x, cellIndices.y + 1, cellIndices.z)); // +1

            if ((cellIndices.x & 1) == 0)
            {
                _adjacentCells.Add(new Int3(cellIndices.x - 1, cellIndices.y, cellIndices.z));    // -1
                _adjacentCells.Add(new Int3(cellIndices.x + 1, cellIndices.y, cellIndices.z));    // +1
                _adjacentCells.Add(new Int3(cellIndices.x - 1, cellIndices.y + 1, cellIndices.z)); // -1
                _adjacentCells.Add(new Int3(cellIndices.x + 1, cellIndices.y + 1, cellIndices.z)); // +1
            }
            else
            {
                _adjacentCells.Add(new Int3(cellIndices.x - 1, cellIndices.y - 1, cellIndices.z)); // -1
                _adjacentCells.Add(new Int3(cellIndices.x + 1, cellIndices.y - 1, cellIndices.z)); // +1

                _adjacentCells.Add(new Int3(cellIndices.x - 1, cellIndices.y, cellIndices.z));     // -1
                _adjacentCells.Add(new Int3(cellIndices.x + 1, cellIndices.y, cellIndices.z));     // +1
            }

            return _adjacentCells;
        }

        private void HandlePremiumMembershipActivated(TimeSpan timeSpan)
        {
            RefreshAllNodesState();
        }

        private void HandlePremiumMembershipExpired()
        {
            RefreshAllNodesState();
        }

        private void HandleZoomInButton()
        {
            // Zoom is refused until the build finishes, because PlaceHexOnGrid places new hexes at
            // zoom 1 with unit scale and they would not match already-zoomed ones.
            if (_isBuilt)
            {
                _curZoomLevelIndex++;
                if (_curZoomLevelIndex >= _zoomValues.Length)
                {
                    _curZoomLevelIndex = _zoomValues.Length - 1;
                }
                SetZoom(_zoomValues[_curZoomLevelIndex]);
            }
        }

        private void HandleZoomOutButton()
        {
            if (_isBuilt)
            {
                _curZoomLevelIndex--;
                if (_curZoomLevelIndex < 0)
                {
                    _curZoomLevelIndex = 0;
                }
                SetZoom(_zoomValues[_curZoomLevelIndex]);
            }
        }

        private void ZoomBy(float val)
        {
            SetZoom(_zoom + val);
        }

        /// <summary>
        /// Rescales every child about the panel centre by the ratio of new to old zoom. From 1 to
        /// 0.7, a hex 100 units from the centre moves to 70 and its scale becomes 0.7. Values not
        /// above float.Epsilon are ignored, but the scroll view is still updated.
        /// </summary>
        private void SetZoom(float newzoom)
        {
            float oldzoom = _zoom;
            if (newzoom > float.Epsilon)
            {
                _zoom = newzoom;

                float zoomRatio = _zoom / oldzoom;

                var panelCorners = _panel.worldCorners;
                Vector3 centerOfPanel = Vector3.Lerp(panelCorners[0], panelCorners[2], 0.5f);
                Vector3 centerOfPanelLocal = transform.InverseTransformPoint(centerOfPanel);

                foreach (Transform t in transform)
                {
                    Vector3 p = t.localPosition;
                    p -= centerOfPanelLocal;
                    p *= zoomRatio;
                    t.localPosition = p + centerOfPanelLocal;

                    Vector3 s = t.localScale;
                    s = t.localScale = s * zoomRatio;
                }
            }

            UpdateSlider();
        } 
        #endregion

        #region Hex related
        /// <summary>
        /// Both constants are √3: tan 60° gives the slanted edges, and √3 is the ratio of hexagon
        /// height to radius.
        /// </summary>
        const float TAN_60 = 1.7320508f;
        const float SQRT_3 = 1.7320508f;

        private GameObject CreateStartHexagon(Int3 indices)
        {
            GameObject obj = gameObjectFactory.Build(startHexTemplate);
            obj.name = "Start";
            obj.SetActive(true);
            PlaceHexOnGrid(indices, obj);
            return obj;
        }

        private void CreateDeadHex(Int3 indices)
        {
            GameObject obj = gameObjectFactory.Build(deadHexTemplate);
            obj.name = "Empty";
            obj.SetActive(true);
            PlaceHexOnGrid(indices, obj);
        }

        /// <summary>
        /// Cube catalog entries take priority. Otherwise, special items supply a name and sprite
        /// with no atlas, leaving TechTreeItemState to fall back to the base atlas. Returns null
        /// when neither source knows the id.
        /// </summary>
        private GameObject CreateHexElement(TechTreeNode node)
        {
            if (cubeCatalog.IsCubeValid(node.id))
            {
                CubeTypeData cubeTypeData = cubeCatalog.CubeTypeDataOf(node.id);
                return
                    CreateCubeHexElement(
                        node,
                        cubeTypeData.name,
                        cubeTypeData.spriteName,
                        UIAtlasUtility.ResolveCubeAtlas(cubeTypeData)
                    );
            }
            else if (specialItems.IsItemValid(node.id.ID))
            {
                String name;
                String spriteName;
                specialItems.GetGraphicData(node.id.ID, out name, out spriteName);

                return CreateCubeHexElement(node, name, spriteName);
            }

            return null;
        }

        private GameObject CreateCubeHexElement(
            TechTreeNode node,
            String name,
            String spriteName,
            UIAtlas atlas = null
        )
        {
            GameObject obj = gameObjectFactory.Build(cubeWidget);
            obj.name = name;
            obj.SetActive(true);
            PlaceHexOnGrid(node.gridLoc, obj);

            // Properties are filled here, before UpdateHexState creates any state child, because
            // the child reads them on enable.
            var cube = obj.GetComponent<TechTreeCubeButton>();
            if (cube != null)
            {
                cube.type = node.id;
                cube.cubeName = name;
                cube.cubeSpriteName = spriteName;
                cube.uiAtlas = atlas;
                cube.buttonLabelText = TextFormattingUtility.ToStringWithSpacing(node.tpCost);
                cube.techPointsTier = RobotTier.GetRobotTierStringShort(node.techPointsTier);
                cube.playerLevelRequired = node.minPlayerLevel;
                // A zero tech-point cost marks the node free, which tints it when it becomes
                // unlockable.
                cube.isFree = node.tpCost == 0;
            }

            return obj;
        }

        /// <summary>
        /// Positions use the unzoomed grid and unit scale.
        /// </summary>
        private void PlaceHexOnGrid(Int3 indices, GameObject itemCubeWidget)
        {
            Vector3 pos = CalculateLocalPos(indices);
            itemCubeWidget.transform.parent = transform;
            itemCubeWidget.transform.localScale = Vector3.one;
            itemCubeWidget.transform.localPosition = pos;
        }

        /// <summary>
        /// Odd columns are lifted half a row. With r=50, cell (1,1) gives x=75 and
        /// y=−86.6+43.3=−43.3.
        /// </summary>
        private Vector3 CalculateLocalPos(Int3 indices)
        {
            float x = indices.x * _hSpacing;
            float y = -indices.y * _vSpacing + (indices.x & 1) * _vSpacing * 0.5f;

            return new Vector3(x, y, 0);
        }

        /// <summary>
        /// The six neighbours of (0,0), an even column: (0,±1), (±1,0) and (±1,1).
        /// </summary>
        private bool IsAdjacentTostart(TechTreeNode node)
        {
            return (node.gridLoc.x == 0 && Mathf.Abs(node.gridLoc.y) == 1) ||
                   (Mathf.Abs(node.gridLoc.x) == 1 && (node.gridLoc.y == 0 || node.gridLoc.y == 1));
        }

        /// <summary>
        /// Only non-default neighbours are in adjacentNodes, and each id is checked both as a cube
        /// and as a special item.
        /// </summary>
        private bool IsAnyAdjacentNodeUnlocked(TechTreeNode node)
        {
            foreach (TechTreeNode adjacentNode in node.adjacentNodes)
            {
                CubeTypeID adjacentCubeTypeId = adjacentNode.id;

                if (cubeCatalog.IsCubeValid(adjacentCubeTypeId))
                {
                    if (unlockedItemsData.IsCubeUnlocked(adjacentCubeTypeId))
                    {
                        return true;
                    }
                }
                if (specialItems.IsItemValid(adjacentCubeTypeId.ID))
                {
                    if (unlockedItemsData.IsSpecialItemUnlocked(adjacentCubeTypeId.ID))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void UpdateSlider()
        {
            UIScrollView grid = GetComponent<UIScrollView>();
            grid.UpdatePosition();
            grid.UpdateScrollbars();
        }

        /// <summary>
        /// Precedence: purchased, then premium countdown, then unlockable or level-locked if the
        /// node touches an unlocked node or the start, otherwise locked. Example: a node needing
        /// level 10 that touches an unlocked node, with player level 7, becomes PlayerLevelLocked.
        /// </summary>
        private void UpdateHexState(TechTreeNode node, GameObject itemCubeWidget)
        {
            bool needsPremiumItem = false;
            // Premium is needed only for non-subscribers, when the cube is not unlocked and its
            // ready time is still ahead.
            if (!premium.hasSubscription && !unlockedItemsData.IsCubeUnlocked(node.id) && node.readyTime > Time.realtimeSinceStartup)
            {
                needsPremiumItem = true;
            }

            TechTreeCubeButton thisCube = itemCubeWidget.GetComponent<TechTreeCubeButton>();

            if (thisCube != null)
            {
                if (unlockedItemsData.IsCubeUnlocked(node.id)|| unlockedItemsData.IsSpecialItemUnlocked(node.id.ID))
                {
                    thisCube.SetStatePurchased();
                }
                else if (needsPremiumItem)
                {
                    // SetTimeAvailable updates the old child's label; the new NonPremium child
                    // shows the countdown from the next Tick.
                    thisCube.SetTimeAvailable(node.readyTime);
                    thisCube.SetStateNonPremium();
                }
                else if (IsAnyAdjacentNodeUnlocked(node) || IsAdjacentTostart(node))
                {
                    if (node.minPlayerLevel <= _playerLevelValue)
                    {
                        thisCube.SetStateUnlockable();
                    }
                    else
                    {
                        thisCube.SetStatePlayerLevelLocked();
                    }
                }
                else
                {
                    thisCube.SetStateLocked();
                }
            }
            #endregion

        }

        /// <summary>
        /// Completes on the first player-level callback. It copies the level into the layout,
        /// unregisters and drops its references, then reports completion. Execute does nothing
        /// because the constructor already registered the callback, and later level changes are not
        /// tracked.
        /// </summary>
        private class WaitForPlayerLevelLoadedTask : IAbstractTask, ITask
        {
            private IPlayerLevel _playerLevel;
            private TechTreeLayout _techTreeLayout;
            private bool _isDone;

            public bool isDone { get { return _isDone; } }

            /// <summary>
            /// Progress is only ever 0 or 1.
            /// </summary>
            public float progress { get { return isDone ? 1.0f : 0; } }

            private event Action<bool> _onComplete;

            public WaitForPlayerLevelLoadedTask(IPlayerLevel playerLevel, TechTreeLayout techTreeLayout)
            {
                _playerLevel = playerLevel;
                _techTreeLayout = techTreeLayout;
                _playerLevel.OnPlayerLevelChanged(HandlePlayerLevelLoaded);
            }

            public void Execute()
            {
            }

            public IAbstractTask OnComplete(Action<bool> action)
            {
                _onComplete += action;
                return this;
            }

            private void HandlePlayerLevelLoaded(uint playerLevelValue)
            {
                _techTreeLayout._playerLevelValue = playerLevelValue;
                _playerLevel.UnregisterOnPlayerLevelChanged(HandlePlayerLevelLoaded);
                _playerLevel = null;
                _techTreeLayout = null;
                _isDone = true;

                if (_onComplete != null)
                {
                    _onComplete.Invoke(true);
                }
            }
        }
    }
}
