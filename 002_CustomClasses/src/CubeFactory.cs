/*
 * Creates cube GameObjects from catalog prefabs. The protected BuildCube turns a world position
 * into a grid position, then takes either a pooled editor cube or a freshly built one, and places
 * and names it after the cube id. Editor cubes come from the object pool and get editor components
 * during setup. Other cubes are built by the virtual BuildCube, which derived factories can
 * override.
 */
using System;
using CustomClasses;
using CustomClasses.Mothership;
using Mothership;
using Svelto.IoC;
using UnityEngine;

internal abstract class CubeFactory
{
	[Inject(true)]
	internal IContainer container
	{
		get;
		set;
	}

	[Inject(true)]
	internal ICubeCatalog cubeCatalog
	{
		get;
		set;
	}

	[Inject(true)]
	internal IGameObjectFactory gameObjectFactory
	{
		get;
		set;
	}

	[Inject(true)]
	internal CubeRatingData cubeRating
	{
		get;
		set;
	}

	[Inject(true)]
	internal GameObjectPool objectPool
	{
		get;
		set;
	}

	[Inject(true)]
	internal IMonoBehaviourFactory mbFactory
	{
		get;
		set;
	}

	protected GameObject BuildCube(CubeTypeID ID, bool isEditor, Vector3 position, Quaternion rotation, TargetType targetType)
	{
		Byte3 gridPos = (Byte3)GridScaleUtility.WorldToGrid(position, targetType);
		GameObject gameObject;
		if (isEditor)
		{
			gameObject = this.BuildAndPoolEditorCube(ID, gridPos);
		}
		else
		{
			gameObject = this.BuildCube(ID, isEditor, false, gridPos);
		}
		Transform transform = gameObject.transform;
		transform.position = position;
		transform.rotation = rotation;
		gameObject.name = ID.ID.ToString();
		return gameObject;
	}

	private GameObject BuildAndPoolEditorCube(CubeTypeID ID, Byte3 gridPos)
	{
		// The character is looked up once and cached for later editor cubes.
		if (this._character == null)
		{
			this._character = UnityEngine.Object.FindObjectOfType<CharacterMotorEx>();
		}
		CubeTypeData cubeTypeData = this.cubeCatalog.CubeTypeDataOf(ID);
		CubeInstance cube = cubeTypeData.prefab.GetComponent<CubeInstance>();
		string name = ID.ID.ToString();
		// The pool key is the cube id as text, so each cube type shares one pool. The first
		// delegate sets up a given GameObject with a copy of the prefab's CubeInstance and the
		// editor components; the second builds one from the prefab's editor cube.
		GameObject gameObject = this.objectPool.Use(name, (Action<Component>)null, delegate(GameObject newGo)
		{
			CubeInstance cubeInstance = CubeInstanceFactory.CreateCopyOnGameObject(newGo, cube);
			cubeInstance.Init(cube);
			newGo.AddComponent<CubeColorUpdater>();
			newGo.AddComponent<CubeCollisionCheck>();
			newGo.transform.parent = MachineBoard.Instance.board;
			EditorCubeRoot editorCubeRoot = newGo.AddComponent<EditorCubeRoot>();
			editorCubeRoot.cubeId = ID;
			editorCubeRoot.category = cubeTypeData.cubeData.category;
			editorCubeRoot.InitCharacter(this._character);
		}, () => this.gameObjectFactory.Build(cube.editorCube));
		gameObject.SetActive(true);
		return gameObject;
	}

	protected virtual GameObject BuildCube(CubeTypeID ID, bool isEditor, bool isDummy, Byte3 gridPos)
	{
		CubeTypeData cubeTypeData = this.cubeCatalog.CubeTypeDataOf(ID);
		CubeInstance cubeInstance = cubeTypeData.prefab.GetComponent<CubeInstance>();
		// Dummy cubes bypass the injected factory and use Instantiate directly; in both cases
		// isEditor picks the editor or the simulation prefab.
		GameObject gameObject = (!isDummy) ? this.gameObjectFactory.Build((!isEditor) ? cubeInstance.simulationCube : cubeInstance.editorCube) : (UnityEngine.Object.Instantiate((!isEditor) ? cubeInstance.simulationCube : cubeInstance.editorCube) as GameObject);
		gameObject.SetActive(true);
		gameObject.transform.parent = MachineBoard.Instance.board;
		CubeInstance cubeInstance2 = CubeInstanceFactory.CreateCopyOnGameObject(gameObject, cubeInstance);
		cubeInstance2.Init(cubeInstance);
		return gameObject;
	}

	private CharacterMotorEx _character;
}
