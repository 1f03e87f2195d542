/*
 * Runs a character that walks to a work spot on a field, repeats work animations there, and once
 * the field is extended walks back and is destroyed. Routes are chosen from signboardId, fieldId
 * and extendCharacterId. They are built as PathPoint arrays that mix world positions and map
 * coordinates. Routine fills param and sets setPosition on arrival, and the interrupt pair
 * registered in the constructor reads both. Because of that, _IsQuit stays false until the
 * character has reached its spot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_ExtendCat : CharacterStateBase
{
	/// <summary>
	/// Bundle cast from Routine's param. walkPointList, turnPoint and extendCharacterId feed the
	/// route sums; fieldId is used for the extension check.
	/// </summary>
	public class aa{
		public ExtendFieldManager extendFieldManager;
		public List<Vector2Int> walkPointList;
		public Vector3 turnPoint;
		public int extendCharacterId;
		public int signboardId;
		public int fieldId;
	}

	/// <summary>
	/// One route step. Each constructor fills exactly one of position or coord. The implicit
	/// conversions let route arrays list Vector3 and Vector2Int values side by side. A default
	/// value has neither, and _Move skips it.
	/// </summary>
	public struct PathPoint{
		public readonly Vector3? position;
		public readonly Vector2Int? coord;
		
		public PathPoint(Vector3 p){
			position = p;
			coord = null;
		}

		public PathPoint(Vector2Int p){
			coord = p;
			position = null;
		}

		public bool hasPosition{
			get{
				return position.HasValue;
			}
		}

		public bool hasCoord{
			get{
				return coord.HasValue;
			}
		}

		public static implicit operator PathPoint(Vector3 p){
			return new PathPoint(p);
		}

		public static implicit operator PathPoint(Vector2Int p){
			return new PathPoint(p);
		}
	}
	
	/// <summary>
	/// Null until Routine assigns it, which _IsQuit checks.
	/// </summary>
	aa param;
	/// <summary>
	/// Set once the character stands at its spot, on both fresh and resumed runs.
	/// </summary>
	bool setPosition;

	public CharacterState_ExtendCat(Character chara, CharacterAnimeManager anime, object param, bool resume) :
		base(chara, anime, CharacterState.ExtendCat, CharacterStateType.Free)
	{
		// Pairs the extension check with the return trip, so leaving depends on the field's
		// extension state.
		RegisterInterrupt(_IsQuit, _GoBack);
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		param = (aa)param_;

		// Normalized first, as every position step in _Move is.
		SetPosition(NormalizePosition(GetPosition()));
		int signboardId = param.signboardId;
        int fieldId = param.fieldId;
		
		var mapSize = MapController.sInstance.GetCurMapSize();

		PathPoint[] path = new PathPoint[0];
		
		// For signboards 0/1, 2/3 and 5/6 the last point is a walk point counted back from the end
		// of walkPointList, two entries per extendCharacterId. With 8 entries, id 0 uses index 7
		// and id 1 uses index 5. The list needs more than 2 × extendCharacterId entries.
		if(signboardId == 0 || signboardId == 1){
			//潜入
			path = new PathPoint[]{
				param.turnPoint,
				param.walkPointList[0] + new Vector2Int(1, -1),
				MapController.sInstance.GetPositionByCoord(param.walkPointList[param.walkPointList.Count - 1 - (param.extendCharacterId * 2)]) - new Vector3(2, 1, 0)
			};
		}
		else if(signboardId == 2 || signboardId == 3){
			//戦艦
			path = new PathPoint[]{
				GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2, -1, -1),
				GetPositionByCoord(new Vector2Int(15, 15)) + new Vector3(-0.5f, -0.25f, -0.25f),
				param.turnPoint,
				MapController.sInstance.GetPositionByCoord(param.walkPointList[param.walkPointList.Count - 1 - (param.extendCharacterId * 2)])
			};
		}
		else if(signboardId == 5 || signboardId == 6){
			//甲板
			path = new PathPoint[]{
				GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2, -1, -1),
				GetPositionByCoord(new Vector2Int(15, 29)),
				GetPositionByCoord(new Vector2Int(14, 32)),
				param.turnPoint,
				MapController.sInstance.GetPositionByCoord(param.walkPointList[param.walkPointList.Count - 1 - (param.extendCharacterId * 2)])
			};
		}
		else if (signboardId == 4 && fieldId == 20){ //気泡の間
			// For signboard 4 the route depends on fieldId 20 or 21 and on extendCharacterId. Ids
			// 0 and 1 enter from the map's minimum row, ids 2 and 3 from column 29, and other ids
			// keep the empty path.
			switch(param.extendCharacterId){
				case 0:
					path = new PathPoint[]{
						GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2f, -1f, -1f),
						GetPositionByCoord(new Vector2Int(15, 12)),
						GetPositionByCoord(new Vector2Int(15, 12)) + new Vector3(0.8f, -0.2f, -0.5f)
					};
					break;
				case 1:
					path = new PathPoint[]{
						GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2f, -1f, -1f),
						GetPositionByCoord(new Vector2Int(15, 12)),
						GetPositionByCoord(new Vector2Int(15, 12)) + new Vector3(-0.1f, 0.5f, 0.5f)
					};
					break;
				case 2:
					path = new PathPoint[]{
						GetPositionByCoord(new Vector2Int(29, 14)) + new Vector3(1f, 0.5f, -0.5f),
						GetPositionByCoord(new Vector2Int(15, 15)) + new Vector3(-1f, 0.5f, 0.5f),
					};
					break;
				case 3:
						path = new PathPoint[]{
						GetPositionByCoord(new Vector2Int(29, 14)) + new Vector3(1f, 0.5f, -0.5f),
						GetPositionByCoord(new Vector2Int(15, 15)) + new Vector3(1f, -0.5f, -0.5f)
					};
					break;
			}
		}
		else if (signboardId == 4 && fieldId == 21){ //ブロークンステアケース
			switch(param.extendCharacterId){
				case 0:
					path = new PathPoint[]{
						GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2f, -1f, -1f),
						GetPositionByCoord(new Vector2Int(15, 29)),
						GetPositionByCoord(new Vector2Int(15, 29)) + new Vector3(0.8f, -0.2f, -1f)
					};
					break;
				case 1:
					path = new PathPoint[]{
						GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2f, -1f, -1f),
						GetPositionByCoord(new Vector2Int(15, 29)),
						GetPositionByCoord(new Vector2Int(15, 29)) + new Vector3(-0.5f, 1f, 1f)
					};
					break;
				case 2:
					path = new PathPoint[]{
						GetPositionByCoord(new Vector2Int(29, 31)) + new Vector3(1f, 0.5f, -0.5f),
						GetPositionByCoord(new Vector2Int(15, 32)),
						GetPositionByCoord(new Vector2Int(15, 31)) + new Vector3(0.75f, 1f, -0.5f)
					};
					break;
				case 3:
					path = new PathPoint[]{
						GetPositionByCoord(new Vector2Int(29, 31)) + new Vector3(1f, 0.5f, -0.5f),
						GetPositionByCoord(new Vector2Int(15, 32)),
						GetPositionByCoord(new Vector2Int(15, 31)) + new Vector3(-0.5f, 1.5f, -0.5f)
					};
					break;
			}
		}
		
		// A fresh run walks the whole route. A resumed one snaps to the route's last point and
		// waits Random.value, between 0 and 1, first.
		if(!resumed){
			Move(path);
			yield return null;
		}
		else{
			// Converted as _Move would: positions are normalized and coords are turned into
			// positions.
			var point = path[path.Length - 1];
			if(point.hasPosition){
				SetPosition(NormalizePosition(point.position.Value));
			}
			else if(point.hasCoord){
				SetPosition(GetPositionByCoord(point.coord.Value));
			}

			WaitAsync(Random.value, true);
			yield return null;
		}
		
		setPosition = true;
		
		// The loop has no break, so the work repeats until the routine is stopped from outside.
		// Each pass plays the field's tool animation a random number of times, then FarmCare once.
		while(true){

			if(signboardId == 4 && fieldId == 20){ //気泡の間
				// Random.Range with ints excludes the upper bound, so this gives 5 to 9; the other
				// branches give 5 to 14.
				PlayAnimeAsync(CharaAnime.Hammer, Random.Range(5, 10), false);
				yield return null;
            }
            else if (signboardId == 4 && fieldId == 21){ //ブロークンステアケース
                // The staircase sprite is looked up by name under BackGround on every pass, so
                // both objects must exist in the scene.
                GameObject BackGround = GameObject.Find("BackGround");
                Transform BrokenStaircase = BackGround.transform.Find("BrokenStaircaseBase/BrokenStaircaseSprite");

				SetLookDirection(BrokenStaircase.position);
				PlayAnimeAsync(CharaAnime.PickaxeNoSE, Random.Range(5, 15), false);
				yield return null;
            }
			else{
				PlayAnimeAsync(CharaAnime.Kuwa, Random.Range(5, 15), false);
				yield return null;
			}
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
		}
	}

	void Move(PathPoint[] path){
		RunAsyncAndBlockedResume(_Move(path));
	}

	/// <summary>
	/// Steps run in order, each followed by a yield. Position steps move in a straight line, coord
	/// steps go through GotoRunning, and steps with neither are skipped.
	/// </summary>
	IEnumerator _Move(PathPoint[] path){
		foreach(var p in path){
			if(p.hasPosition){
				GotoRunningLiner(NormalizePosition(p.position.Value), false, false);
				yield return null;
			}else if(p.hasCoord){
				GotoRunning(p.coord.Value, false);
				yield return null;
			}
		}
	}

	/// <summary>
	/// False while param or its manager is missing. True only after arrival, and once HasExtended
	/// reports the field done.
	/// </summary>
	bool _IsQuit(){
		if(param == null || param.extendFieldManager == null){
			return false;
		}
		return setPosition && param.extendFieldManager.HasExtended(param.fieldId);
	}

	/// <summary>
	/// Return trip: a glad animation, then a route that ends at m_ExtendCharaCreatePoint in every
	/// listed case, after which the character is destroyed.
	/// </summary>
	IEnumerator _GoBack(){
		PathPoint[] path = null;
		int signboardId = param.signboardId;
        int fieldId = param.fieldId;
		PlayAnimeAsync(CharaAnime.GladMute, 3, false);
		yield return null;
		//ゴールに戻る
		var mapSize = MapController.sInstance.GetCurMapSize();
		// Every signboard 4 route leaves through the minimum-row point, including ids 2 and 3,
		// which came in from column 29.
		if (signboardId == 4){ //仮置き用看板（ステージ5）
			if (fieldId == 20) { //気泡の間
				switch(param.extendCharacterId){
					case 0:
						path = new PathPoint[]{
							GetPositionByCoord(new Vector2Int(15, 12)) + new Vector3(-1f, -0.5f, -0.5f),
							GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2f, -1f, -1f),
							ExtendFieldManager.m_ExtendCharaCreatePoint
						};
						break;
					case 1:
						path = new PathPoint[]{
							GetPositionByCoord(new Vector2Int(15, 12)) + new Vector3(1f, 0.5f, 0.5f),
							GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2f, -1f, -1f),
							ExtendFieldManager.m_ExtendCharaCreatePoint
						};
						break;
					case 2:
						path = new PathPoint[]{
							GetPositionByCoord(new Vector2Int(15, 15)) + new Vector3(0.5f, 0.25f, 0.25f),
							GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2f, -1f, -1f),
							ExtendFieldManager.m_ExtendCharaCreatePoint
						};
						break;
					case 3:
						path = new PathPoint[]{
							GetPositionByCoord(new Vector2Int(15, 15)) + new Vector3(-0.5f, -0.25f, -0.25f),
							GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2f, -1f, -1f),
							ExtendFieldManager.m_ExtendCharaCreatePoint
						};
						break;
					}
			}
			else if (fieldId == 21){ //ブロークンステアケース
				switch(param.extendCharacterId){
						case 0:
						path = new PathPoint[]{
							GetPositionByCoord(new Vector2Int(15, 29)),
							GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2f, -1f, -1f),
							ExtendFieldManager.m_ExtendCharaCreatePoint
						};
						break;
					case 1:
						path = new PathPoint[]{
							GetPositionByCoord(new Vector2Int(15, 29)),
							GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2f, -1f, -1f),
							ExtendFieldManager.m_ExtendCharaCreatePoint
						};
						break;
					case 2:
						path = new PathPoint[]{
							GetPositionByCoord(new Vector2Int(14, 32)),
							GetPositionByCoord(new Vector2Int(15, 29)),
							GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2f, -1f, -1f),
							ExtendFieldManager.m_ExtendCharaCreatePoint
						};
						break;
					case 3:
						path = new PathPoint[]{
							GetPositionByCoord(new Vector2Int(14, 32)),
							GetPositionByCoord(new Vector2Int(15, 29)),
							GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2f, -1f, -1f),
							ExtendFieldManager.m_ExtendCharaCreatePoint
						};
						break;
                }
            }
		}
		else
		{
			// For signboards 0 and 1 the middle step is a map coordinate. It is the coordinate
			// nearest turnPoint, moved two columns and kept in range by ClampCoord, and
			// GotoRunning reaches it.
			switch(signboardId){
				case 0:
				case 1:
					path = new PathPoint[]{
						MapController.sInstance.GetPositionByCoord(param.walkPointList[0]) + new Vector3(2, -1, -1),
						MapController.sInstance.ClampCoord(MapController.sInstance.GetNearCoord(param.turnPoint, 0.5f, 0.5f) + new Vector2Int(2, 0)),
						ExtendFieldManager.m_ExtendCharaCreatePoint
					};
					break;
				case 2:
				case 3:
					path = new PathPoint[]{
						param.turnPoint,
						GetPositionByCoord(new Vector2Int(15, 15)),
						GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2, -1, -1),
						ExtendFieldManager.m_ExtendCharaCreatePoint
					};
					break;
				case 5:
				case 6:
					path = new PathPoint[]{
						param.turnPoint,
						GetPositionByCoord(new Vector2Int(14, 32)),
						GetPositionByCoord(new Vector2Int(15, 29)),
						GetPositionByCoord(new Vector2Int(15, mapSize.minRow)) + new Vector3(-2, -1, -1),
						ExtendFieldManager.m_ExtendCharaCreatePoint
					};
					break;
			}
		}

		Move(path);
		yield return null;
		// Destruction comes after the return walk, so the character ends at the create point.
		character.Destroy();
	}

	
}
