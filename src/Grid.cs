/*
 * Runs the board of a turn-based swipe game: tiles live in a flat row-major array, and each swipe
 * is advanced frame by frame from HandleUpdate, which moves tiles, resolves merges and then plays
 * queued fights one at a time. When the board settles, the done callback drops a new tile (a
 * regular item, an enemy or a chained boss). EndOfTurn then counts down the day, updates warnings,
 * rotates the active hero and asks the page to save. Countdowns, kills, boss state and the hero
 * index live in the shared session object, so a saved game is restored through Start. Input is
 * refused while _turnPending is set, which lasts from StartOfTurn to TurnPendingOver.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns five child containers stacked as backgrounds, tiles, characters, a layer above characters
/// and overlays. The constructor adds them in that order, so each later container draws above the
/// earlier ones.
/// </summary>
public class Grid : FSizedContainer, IBye {

	protected PageGame _page;
	protected float _tileSize;
	protected float _tileHalfSize;
	protected float _breathSpeed = 1;
	/// <summary>
	/// Gap between neighbouring cells; it enters the grid size and every cell centre but adds no
	/// outer margin.
	/// </summary>
	protected float _tilePadding;
	protected int _rows;
	protected int _columns;
	/// <summary>
	/// Cells in row-major order at index r * _columns + c, with null marking an empty cell. Entries
	/// move as soon as a move is decided, before its animation ends, so lookups see destinations
	/// rather than current screen positions.
	/// </summary>
	protected GridTile[] _tiles;

	protected FContainer _tilesContainer;
	protected FContainer _charactersTilesContainer;
	/// <summary>
	/// Receives a progress tile that a character is moving onto, so that tile draws above the
	/// characters container during the move.
	/// </summary>
	protected FContainer _tilesOverContainer;

	protected FContainer _tilesBgsContainer;
	protected FContainer _tilesOverslaysContainer;

	/// <summary>
	/// Tweens keyed by node and shared by every grid, since the dictionary is static;
	/// RemoveShowcurrentPlayerTween destroys and forgets the entry for a hero before that hero is
	/// faded again.
	/// </summary>
	private static Dictionary <FNode, GoTween> showCurrentPlayerTweens = new Dictionary <FNode, GoTween> ();

	public Grid (PageGame page, int rows, int columns, float tileSize, float tilePadding) {
		_page = page;
		_tileSize = tileSize;
		_tileHalfSize = _tileSize * 0.5f;
		_tilePadding = tilePadding;
		_rows = rows;
		_columns = columns;

		// Cells plus the gaps between them, with no outer margin: 4 columns of 100 with padding 10
		// give 4 * 100 + 3 * 10 = 430.
		_width = _columns * _tileSize + (_columns - 1) * _tilePadding;
		_height = _rows * _tileSize + (_rows - 1) * _tilePadding;

		// One slot per cell, all empty until Start places tiles or a session is loaded.
		_tiles = new GridTile [_columns * _rows];

		_smallMoveTiles = new List <GridTile> ();

		// Has to run after _rows and _columns are set, because the browse tables are built from
		// them.
		InitTileBrowseStartValues ();

		// Containers are added bottom to top; changing this order changes which layer covers
		// which.
		_tilesBgsContainer = new FContainer ();
		AddChild (_tilesBgsContainer);

		_tilesContainer = new FContainer ();
		AddChild (_tilesContainer);

		_charactersTilesContainer = new FContainer ();
		AddChild (_charactersTilesContainer);

		_tilesOverContainer = new FContainer ();
		AddChild (_tilesOverContainer);

		_tilesOverslaysContainer = new FContainer ();
		AddChild (_tilesOverslaysContainer);
	}

	/// <summary>
	/// TileCoords take (row, column). For each direction, TILE_DEEP_INC is the step a moving tile
	/// takes and TILE_BORDER_INC steps from one line to the next. Row 0 is the bottom, as
	/// TileGoalCoords shows, so BOTTOM_TOP increases r, which matches DIRECTIONS y = +1.
	/// </summary>
	static Grid () {
		DIRECTIONS [LEFT_RIGHT] = new Vector2 (1f, 0f);
		DIRECTIONS [RIGHT_LEFT] = new Vector2 (-1f, 0f);
		DIRECTIONS [BOTTOM_TOP] = new Vector2 (0f, 1f);
		DIRECTIONS [TOP_BOTTOM] = new Vector2 (0f, -1f);

		TILE_BORDER_INC [LEFT_RIGHT] = new TileCoords (1, 0);
		TILE_DEEP_INC [LEFT_RIGHT] = new TileCoords (0, 1);
		TILE_BORDER_INC [RIGHT_LEFT] = new TileCoords (-1, 0);
		TILE_DEEP_INC [RIGHT_LEFT] = new TileCoords (0, -1);
		TILE_BORDER_INC [BOTTOM_TOP] = new TileCoords (0, -1);
		TILE_DEEP_INC [BOTTOM_TOP] = new TileCoords (1, 0);
		TILE_BORDER_INC [TOP_BOTTOM] = new TileCoords (0, 1);
		TILE_DEEP_INC [TOP_BOTTOM] = new TileCoords (-1, 0);
	}

	public PageGame page {
		get {
			return _page;
		}
	}


	public float tileSize {
		get {
			return _tileSize;
		}
	}

	public float tileHalfSize {
		get {
			return _tileHalfSize;
		}
	}

	public GridTile[] tiles {
		get {
			return _tiles;
		}
	}

	/// <summary>
	/// The countdowns are properties over the session object, not fields, so every write goes
	/// straight into the state that is saved and restored.
	/// </summary>
	protected int _dayCountdown {
		get {
			return GenericProgressData.Instance.currentGameSession.dayCountdown;
		}
		set {
			GenericProgressData.Instance.currentGameSession.dayCountdown = value;
		}
	}

	protected int _enemyCountdown {
		get {
			return GenericProgressData.Instance.currentGameSession.enemyCountdown;
		}
		set {
			GenericProgressData.Instance.currentGameSession.enemyCountdown = value;
		}
	}

	protected int _dangerZoneCountdown {
		get {
			return GenericProgressData.Instance.currentGameSession.dangerZoneCountdown;
		}
		set {
			GenericProgressData.Instance.currentGameSession.dangerZoneCountdown = value;
		}
	}

	/// <summary>
	/// Either starts a fresh game or rebuilds view state from the session. After Inject, the loop
	/// puts every tile of _tiles into its container and rebuilds _heroTiles from the character
	/// tiles whose type1 is 0.
	/// </summary>
	public void Start () {
		FSoundManager.PlayMusic ("dungeonintro0");
		if (GenericProgressData.Instance.currentGameSession.IsEmpty ()) {
			FirstTurn ();

			TutoManager.instance.RequestShowTutoEndOfTurn (TutoType.GridShow, null, Vector2.zero, null, null, 50f);

		} else {
			GenericProgressData.Instance.currentGameSession.Inject (this);
			_heroTiles = new List <CharacterTile> ();
			foreach (GridTile tile in _tiles) {
				if (tile != null) {
					if (tile is CharacterTile) {
						if (tile.type1 == 0) {
							CharacterTile character = tile as CharacterTile;
							bool inserted = false;
							for (int i = 0; i < _heroTiles.Count; i++) {
								CharacterTile heroTile = _heroTiles [i];
								// Insertion keeps heroes sorted by param0, so a position in
								// _heroTiles lines up with currentHeroIndex: loading param0 1 and
								// then 0 yields the order [0, 1].
								if (character.param0 < heroTile.param0) {
									_heroTiles.Insert (i, character);
									inserted = true;
									break;
								}
							}
							if (!inserted) {
								_heroTiles.Add (character);
							}
						}

						_charactersTilesContainer.AddChild (tile);
						// A negative day countdown means night, when characters are walled.
						if (_dayCountdown < 0) {
							(tile as CharacterTile).SetWallsProtection (true, -1);
						}
						((tile as CharacterTile).character).UpdateStatus ();
					} else {
						_tilesContainer.AddChild (tile);
					}
				}

			}

			// Restores the page mode with false, whereas the live transitions in PeaceTime and
			// WarTime pass true.
			if (_dayCountdown < 0) {
				_page.PeaceTime (false);
			} else {
				_page.WarTime (false);
			}
			UpdateDayNightProgress ();

			_page.SetKills (GenericProgressData.Instance.currentGameSession.kills);

			UpdateWarning ();

			// A saved session that has lost a hero ends on load: with two players and one hero
			// left, 1 < 2 and 1 <= 1, so game over is set and shown after 0.25 s.
			if (_heroTiles.Count < GenericProgressData.Instance.currentGameSession.playersCount () && _heroTiles.Count <= 1) {
				_gameover = true;
				Futile.instance.StartDelayedCallback (_page.GameOver, 0.25f);
			}
		}

		ShowCurrentPlayer (true, true);
	}

	/// <summary>
	/// TryGetValue leaves tween null when the node has no entry, so calling this for a hero without
	/// a tween does nothing.
	/// </summary>
	protected void RemoveShowcurrentPlayerTween (FNode node) {
		GoTween tween = null;
		showCurrentPlayerTweens.TryGetValue (node, out tween);
		if (tween != null) {
			showCurrentPlayerTweens.Remove (node);
			tween.destroy ();
		}
	}

	/// <summary>
	/// With b true, the current hero's background goes to full alpha and the other heroes' to 0.5.
	/// With b false, the others return to 1 and the current one is left as it is. Nothing happens
	/// in 1P mode or before the hero list exists.
	/// </summary>
	protected void ShowCurrentPlayer (bool b, bool animated) {
		if (GenericProgressData.Instance.currentGameSession.is1PMode ()) {
			return;
		}
		if (_heroTiles == null) {
			return;
		}
		if (b) {
			foreach (CharacterTile hero in _heroTiles) {
				if (hero.bg != null) {
					if (hero.param0 != GenericProgressData.Instance.currentGameSession.currentHeroIndex) {
						RemoveShowcurrentPlayerTween (hero);
						if (animated) {
							FxUtils.FadeTo (hero.bg, 0.5f, 0.3f);
						} else {
							hero.bg.alpha = 0.5f;
						}
					} else {
						RemoveShowcurrentPlayerTween (hero);
						if (animated) {
							FxUtils.FadeTo (hero.bg, 1f, 0.3f);
						} else {
							hero.bg.alpha = 1f;
						}
					}
				}
			}
		} else {
			foreach (CharacterTile hero in _heroTiles) {
				if (hero.bg != null) {
					if (hero.param0 != GenericProgressData.Instance.currentGameSession.currentHeroIndex) {
						RemoveShowcurrentPlayerTween (hero);
						if (animated) {
							FxUtils.FadeTo (hero.bg, 1f, 0.3f);
						} else {
							hero.bg.alpha = 1f;
						}
					}
				}
			}

		}
	}

	public void AddInTilesBgs (FNode node) {
		_tilesBgsContainer.AddChild (node);
	}

	public void AddInTilesOverlays (FNode node) {
		_tilesOverslaysContainer.AddChild (node);
	}

	/// <summary>
	/// Places a tile at its own r and c right away, skipping the fall, merge and fight logic;
	/// whatever was in that cell is overwritten.
	/// </summary>
	protected void AddNewTileInTheBoardNotAnimated (GridTile tile) {
		tile.CreateViewHierarchy ();

		_tiles [tile.r * _columns + tile.c] = tile;

		if (tile is CharacterTile) {
			_charactersTilesContainer.AddChild (tile);
		} else {
			_tilesContainer.AddChild (tile);
		}

		tile.MoveToBack ();

		tile.GoTo (tile.r, tile.c, true);
	
	}

	/// <summary>
	/// Compares by reference against _heroTiles, which must already be assigned.
	/// </summary>
	protected bool isAHero (GridTile tile) {
		foreach (CharacterTile heroTile in _heroTiles) {
			if (tile == heroTile) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first living hero in list order, or null when none is alive or no hero list
	/// exists.
	/// </summary>
	public CharacterTile GetRemainingHero () {
		if (_heroTiles != null) {
			foreach (CharacterTile heroTile in _heroTiles) {
				if (!heroTile.characterData.IsDead ()) {
					return heroTile;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Drops a new tile in from the entry edge of direction dir. When no line can take it, the tile
	/// is cleaned up and swipeGridDoneAction runs at once. Otherwise the tile falls, is tracked
	/// like a swiping tile, and the callback runs from CheckNextSwipingGridTiles once everything
	/// settles. forceCoords bypasses both placement rules.
	/// </summary>
	protected void AddNewTileInTheBoard (GridTile tile, int dir, Action <int> swipeGridDoneAction, TileCoords forceCoords = null) {
		// One landing cell per line that can take the tile, possibly none.
		List <TileCoords> possibleCoords = PossibleCoordsNewTileInTheBoard (tile, dir);

		if (possibleCoords.Count > 0) {
			tile.CreateViewHierarchy ();

			TileCoords finalCoords = null;

			// Enemies are steered onto item tiles only against a current hero with attack 5 or
			// more; against weaker heroes they land on a random line.
			int enemyAttackMinimHeroForLimited = 5;

			if (forceCoords == null) {
// limited moves set in this case
				if (getCurrentHeroTile () != null && getCurrentHeroTile ().characterData.attack >= enemyAttackMinimHeroForLimited && !isAHero (tile)) {
					CharacterTile enemy = tile as CharacterTile;
					if (enemy != null) {
						DefenseTile defTile = null;
						AttackTile attackTile = null;
						// Keeps the highest-type1 defense tile and the highest-type1 attack tile
						// among the landing cells. On a tie a coin flip may replace the earlier
						// pick, so later equal tiles tend to win.
						foreach (TileCoords coords in possibleCoords) {
							GridTile possibleDirTile = GetGridTile (coords);
							DefenseTile lineDefTile = possibleDirTile as DefenseTile;
							AttackTile lineAttackTile = possibleDirTile as AttackTile;
							if (lineDefTile != null) {
								if (defTile == null || lineDefTile.type1 > defTile.type1) {
									defTile = lineDefTile;
								} else if (lineDefTile.type1 == defTile.type1 && RXRandom.Float () < 0.5f) {
									defTile = lineDefTile;
								}
							} 
							if (lineAttackTile != null) {
								if (attackTile == null || lineAttackTile.type1 > attackTile.type1) {
									attackTile = lineAttackTile;
								} else if (lineAttackTile.type1 == attackTile.type1 && RXRandom.Float () < 0.5f) {
									attackTile = lineAttackTile;
								}
							}
						}
						// Prefers the defense tile unless the attack tile outranks it by 2, or by
						// 1 when the attack type1 is above 4. Defense 2 against attack 4 picks
						// attack, 2 against 3 picks defense, and 5 against 6 picks attack.
						if (defTile != null) {
							if (attackTile != null && attackTile.type1 > defTile.type1 + 1) {
								finalCoords = new TileCoords (attackTile);
							} else if (attackTile != null && attackTile.type1 > defTile.type1 && attackTile.type1 > 4) {
								finalCoords = new TileCoords (attackTile);
							} else {
								finalCoords = new TileCoords (defTile);
							}
						} else {
							if (attackTile != null) {
								finalCoords = new TileCoords (attackTile);
							}
						}

					}
				}

// basic if not force coords
				if (finalCoords == null && finalCoords == null) {
					finalCoords = RXRandom.AnyItem (possibleCoords);
				}
				
			} else {
				finalCoords = forceCoords;
			}
// anyway, finalCoords are set
			tile.ResetLineSwiping (false);

			// An occupied landing cell means the new tile merges into it on arrival, so that
			// cell's tile becomes the merge target and the merge sound is queued.
			GridTile onTile = GetGridTile (finalCoords);

			if (onTile == null) {
				tile.tileToMergeWith = null;
				tile.soundToPlayBeforeReachingGoal = null;
			} else {

// if onTile is NOT NULL
				tile.CanMergeOnTile (onTile);

				tile.tileToMergeWith = onTile;
				tile.soundToPlayBeforeReachingGoal = "merge2";
			}
			// The array takes the tile immediately; a merge target it overwrites stays reachable
			// through tileToMergeWith.
			_tiles [finalCoords.r * _columns + finalCoords.c] = tile;

			if (tile is CharacterTile) {
				_charactersTilesContainer.AddChild (tile);
			} else {
				_tilesContainer.AddChild (tile);
			}

			tile.MoveToBack ();

			// Outside threes mode, the cell one step further in dir is checked, so a tile landing
			// next to an opponent queues a fight when it arrives.
			if (!Config.SWIPE_MODE_THREES) {
				TileCoords tmpFightCoords = new TileCoords (finalCoords);
				tmpFightCoords.Add (TILE_DEEP_INC [dir]);
				GridTile tileToFightWith = GetGridTile (tmpFightCoords);
				if (tile.CanFightWithTile (tileToFightWith)) {
					tile.tileToFightWith = tileToFightWith;
				}
			}

			tile.Fall (finalCoords.r, finalCoords.c, DIRECTIONS [dir], true, dir);

			// Every line starts as NoMoreSwipeTile, so only the new tile moves. If a swipe is
			// still flagged as running, this call is ignored and the tile joins the current swipe.
			InitSwipingTiles (dir, swipeGridDoneAction, NoMoreSwipeTile);
			_swipingTiles.Add (tile);

// to limit in limit line
			if (!Config.SWIPE_MODE_THREES) {
				// Finds the line whose cells include the tile's r and c and marks that line busy.
				// When the tile arrives the line resets to null, and CheckNextSwipingGridTiles may
				// then slide further tiles in it.
				TileCoords incBorder = TILE_BORDER_INC [dir];
				TileCoords incDeep = TILE_DEEP_INC [dir];
				int deepCount = TILE_BROWSE_DEEP_COUNT [dir];
				int borderCount = TILE_BROWSE_BORDER_COUNT [dir];
				for (int i = 0; i < borderCount; i++) {
					TileCoords checkCoords = new TileCoords (TILE_BROWSE_START [dir]);
					checkCoords.Add (incBorder, i);
					for (int j = 0; j < deepCount; j++) {
						if (tile.r == checkCoords.r && tile.c == checkCoords.c) {
							_swipingTileLines [i] = tile;
							break;
						}
						checkCoords.Add (incDeep);
					}
				}
			}
				
		} else {
			// No line accepts the tile, so its view is discarded and the turn goes on without it.
			tile.CleanBeforeExit ();
			if (swipeGridDoneAction != null) {
				swipeGridDoneAction (dir);
			}
		}
	}

	/// <summary>
	/// Moves one tile as far as it can in dir and reports whether it moved. Attackers and tiles
	/// already finished this swipe are skipped. A tile that cannot move is marked done and, when
	/// blocked by something it can fight, queues that fight at once.
	/// </summary>
	protected bool SwipeTileInTheBoard (GridTile tile, int dir) {
		if (tile == null) {
			return false;
		}
		if (tile.attackerInTurn) {
			return false;
		}
		if (tile.swipeDone) {
			return false;
		}

		GridTile tileToFight = null;
		TileCoords finalCoords = GetSwipeTileCoordsInTheBoard (tile, dir, out tileToFight);

		if (finalCoords != null) {

			// When the path ends without a fight, the cell just beyond the destination is checked
			// for an opponent, as in AddNewTileInTheBoard.
			if (!Config.SWIPE_MODE_THREES && tileToFight == null) {
				TileCoords tmpFightCoords = new TileCoords (finalCoords);
				tmpFightCoords.Add (TILE_DEEP_INC [dir]);
				GridTile nextTileToFightWith = GetGridTile (tmpFightCoords);
				if (tile.CanFightWithTile (nextTileToFightWith)) {
					tileToFight = nextTileToFightWith;
				}
			}

			tile.tileToFightWith = tileToFight;

			GridTile onTile = GetGridTile (finalCoords);

			tile.MoveToFront ();

			if (onTile == null) {
				tile.tileToMergeWith = null;
				tile.soundToPlayBeforeReachingGoal = null;
				tile.swipeDone = true;
			} else {
				tile.tileToMergeWith = onTile;
				tile.soundToPlayBeforeReachingGoal = tile.MergeSound (tile.tileToMergeWith);
				// A character moving onto a progress tile lifts that tile into the over layer, so
				// it stays visible above the character until the merge.
				if (tile is CharacterTile && onTile is ProgressTile) {
					onTile.RemoveFromContainer ();
					_tilesOverContainer.AddChild (onTile);
				}
			}

			// The old cell is cleared and the destination filled before GoTo animates, so later
			// tiles in the same line already see the new layout.
			_tiles [tile.r * _columns + tile.c] = null;
			_tiles [finalCoords.r * _columns + finalCoords.c] = tile;
			tile.GoTo (finalCoords.r, finalCoords.c, true, dir);

			return true;

		}

		tile.swipeDone = true;

		if (tileToFight != null) {
			AddFightingTiles (tile, tileToFight, dir);
		}
	
		return false;
	}

	/// <summary>
	/// A tile attacks at most once per turn, and the boss tile being chained never attacks. In
	/// every case tileToFightWith is cleared, so the tile's arrival in CheckNextSwipingGridTiles
	/// does not queue the same fight a second time.
	/// </summary>
	protected void AddFightingTiles (GridTile tile0, GridTile tile1, int dir) {
		
		if (_bossTile != tile0 && !tile0.attackerInTurn) {
			tile0.attackerInTurn = true;
			tile0.UnlimitMove ();
			_fightingTiles.Add (new FightTiles (tile0, tile1));
		}

		tile0.tileToFightWith = null;
	}

	/// <summary>
	/// Walks one line from the leading edge back toward the entry edge and moves the first tile
	/// that can move, returning it, or returns null when nothing in the line moves. Starting at the
	/// leading edge lets the tiles nearest the wall slide first and free space for the ones behind.
	/// </summary>
	protected GridTile SwipeOneTileInGridLine (int borderIdx, int dir) {

		TileCoords incBorder = TILE_BORDER_INC [dir];
		TileCoords incDeep = TILE_DEEP_INC [dir];
		int deepCount = TILE_BROWSE_DEEP_COUNT [dir];

		TileCoords checkCoords = new TileCoords (TILE_BROWSE_START [dir]);
		checkCoords.Add (incBorder, borderIdx);
		checkCoords.Add (incDeep, deepCount - 1);

		for (int i = 0; i < deepCount; i++) {

			GridTile lineTile = GetGridTileNoCheck (checkCoords);
			bool swipeToolDid = SwipeTileInTheBoard (lineTile, dir);
			if (swipeToolDid) {
				return lineTile;
			}
			checkCoords.Add (incDeep, -1);
		}
		return null;
	}

	/// <summary>
	/// Only arms the swipe state; the frame loop in HandleUpdate does the moving.
	/// </summary>
	protected void SwipeGrid (int dir, Action <int> swipeGridDoneAction) {

		InitSwipingTiles (dir, swipeGridDoneAction);
	}

	/// <summary>
	/// One entry per line: null means the line may slide its next tile, a tile means that tile is
	/// still moving, and NoMoreSwipeTile means nothing more will move in it.
	/// </summary>
	protected GridTile [] _swipingTileLines;
	/// <summary>
	/// Sentinel compared by reference; its -1 coordinates keep it off the board.
	/// </summary>
	protected static GridTile NoMoreSwipeTile = new GridTile (null, -1, -1);

	/// <summary>
	/// Resets all per-swipe state for direction dir. It is ignored while a swipe is running, so the
	/// first caller's direction and callback win.
	/// </summary>
	protected void InitSwipingTiles (int dir, Action <int> swipeGridDoneAction, GridTile initLineTile = null) {
		if (_swipingGrid) {
			return;
		}

		_swipingGrid = true;
		_swipingDir = dir;
		_swipeGridDoneAction = swipeGridDoneAction;
		
		// One entry per line crossing the swipe direction, for example _rows entries for a
		// horizontal swipe.
		_swipingTileLines = new GridTile [TILE_BROWSE_BORDER_COUNT [dir]];
		for (int i = 0; i < _swipingTileLines.Length; i++) {
			_swipingTileLines[i] = initLineTile;
		}

		_swipingTiles.Clear ();
		_fightingTiles.Clear ();

		_pendingFight = null;
	}

	/// <summary>
	/// Runs once per frame. It starts tiles moving line by line and finishes arrivals (merge,
	/// queued fight, line freed). It starts the next fight only on a frame without arrivals, and
	/// calls the done action once no tile is moving, every line is NoMoreSwipeTile and no fight is
	/// queued or running.
	/// </summary>
	protected void CheckNextSwipingGridTiles () {
		if (!_swipingGrid) {
			return;
		}

		int borderCount = TILE_BROWSE_BORDER_COUNT [_swipingDir];

		bool allIsDone = true;

// NO TILE line is currently busy animating
		allIsDone = _swipingTiles.Count <= 0;

// some tiles still free ?
		for (int idx = 0; idx < borderCount; idx++) {

			if (_swipingTileLines [idx] == NoMoreSwipeTile) {
				continue;
			}

			// Threes mode starts every movable tile of a line on the same frame: idx-- repeats
			// this line until SwipeOneTileInGridLine finds nothing left to move.
			if (Config.SWIPE_MODE_THREES) {

				GridTile edgeTile = SwipeOneTileInGridLine (idx, _swipingDir);
				if (edgeTile != null) {
					_swipingTileLines [idx] = edgeTile;
					_swipingTiles.Add (edgeTile);
					// check remainig other
					idx--;
				} else {
					_swipingTileLines [idx] = NoMoreSwipeTile;
				}

			} else {

				// Otherwise a line slides one tile at a time; the next tile starts only after the
				// previous one arrives and the line is reset to null.
				if (_swipingTileLines [idx] == null) {
					
					GridTile edgeTile = SwipeOneTileInGridLine (idx, _swipingDir);
					if (edgeTile != null) {
						_swipingTileLines [idx] = edgeTile;
						_swipingTiles.Add (edgeTile);
					} else {
						_swipingTileLines [idx] = NoMoreSwipeTile;
					}
				}
			}

		}

		bool somefar = false;

		// Iterates from the end so RemoveAt skips no entries. allIsDone uses the count taken
		// before arrivals are removed, so the frame in which the last tile arrives is never the
		// finishing frame.
		int count = _swipingTiles.Count;
		allIsDone = count <= 0;
		while (count-- > 0) {
			GridTile tile = _swipingTiles [count];

			if (tile.IsNotFarFromGoal ()) {
				// The arriving tile absorbs its target and the target leaves the board; the cell
				// already holds the arriving tile.
				if (tile.tileToMergeWith != null) {
					tile.Merge (tile.tileToMergeWith);
					tile.tileToMergeWith.Remove ();
				}
				if (tile.tileToFightWith != null) {
					AddFightingTiles (tile, tile.tileToFightWith, _swipingDir);
				}
				_swipingTiles.RemoveAt (count);

// to add the edge one
				if (!Config.SWIPE_MODE_THREES) {
					for (int idx = 0; idx < borderCount; idx++) {
						if (_swipingTileLines [idx] == tile) {
							_swipingTileLines [idx] = null;
						}
					}
				}
				// somefar records that some tile arrived this frame, which holds the next fight
				// back by a frame.
				somefar = true;
			} else if (tile.soundToPlayBeforeReachingGoal != null && tile.IsCloseEnoughFromGoalForPlayingSound ()) {
				FSoundManager.PlaySound (tile.soundToPlayBeforeReachingGoal, 0.35f);
				tile.soundToPlayBeforeReachingGoal = null;
			}
		}

		// Lines not yet exhausted keep the swipe open even when no tile is moving.
		if (allIsDone) {
			for (int idx = 0; idx < borderCount; idx++) {
				if (_swipingTileLines[idx] != NoMoreSwipeTile) {
					allIsDone = false;
					break;
				}
			}
		}

		// A fight in progress holds the swipe open; its callbacks clear _pendingFight when it
		// ends.
		if (_pendingFight != null) {
			allIsDone = false;
		} else if (_fightingTiles.Count > 0) {
			allIsDone = false;
			if (!somefar) {
				ProceedNextFight ();
			}
		}

		if (allIsDone) {
			// The flag is cleared before the callback runs, because the callback usually drops a
			// new tile, and that tile's InitSwipingTiles call would be ignored while the flag is
			// still set.
			_swipingGrid = false;
			DoSwipeGridDoneAction ();
		}

	}

	protected void DoSwipeGridDoneAction () {
		if (_swipeGridDoneAction != null) {
			_swipeGridDoneAction (_swipingDir);
		}
	}

	/// <summary>
	/// True when a tile that is still moving will merge into this tile, which is about to
	/// disappear.
	/// </summary>
	protected bool IsMergingTarget (GridTile tile) {
		foreach (GridTile mergingTile in _swipingTiles) {
			if (mergingTile.tileToMergeWith == tile) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Picks the first queued fight that is still valid and starts it as _pendingFight. Fights
	/// whose attacker has left the stage are dropped. Outside threes mode, so are fights whose
	/// attacker can merge with the character one step back against the swipe. Attackers about to be
	/// merged into are skipped but kept in the queue.
	/// </summary>
	protected void ProceedNextFight () {
		int fightIndex = -1;
		for (int i = 0; i < _fightingTiles.Count; i++) {
			FightTiles fight = _fightingTiles [i];
			if (!fight.tile0.isOnStage) {
				_fightingTiles.RemoveAt (i);
				i--;
			} else {
				TileCoords checkCoords = new TileCoords (fight.tile0);
				checkCoords.Add (TILE_DEEP_INC [_swipingDir], -1);
				if (!Config.SWIPE_MODE_THREES) {
					CharacterTile tileToFightWith = GetGridTile (checkCoords) as CharacterTile;
					if (tileToFightWith != null && fight.tile0.CanMergeOnTile (tileToFightWith)) {
						_fightingTiles.RemoveAt (i);
						i--;
						continue;
					}
				}

				if (!IsMergingTarget (fight.tile0)) {
					fightIndex = i;
					break;
				}
			}
		}

		if (fightIndex >= 0) {
			_pendingFight = _fightingTiles [fightIndex];
			_fightingTiles.RemoveAt (fightIndex);
			// A combatant killed earlier in the same turn ends the fight without any exchange.
			if (_pendingFight.tile0.characterData.IsDead ()) {
				FightOver ();
				return;
			}
			if (_pendingFight.tile1.characterData.IsDead ()) {
				FightOver ();
				return;
			}
			TileFightGo (_pendingFight.tile0, _pendingFight.tile1, HandleTile0FightArrived);
		}

	}

	/// <summary>
	/// Sends tile0 three quarters of the way toward tile1's goal in 0.1 s: (2a + 6b) / 8 with a = 0
	/// and b = 100 gives 75. Both tiles are marked as having fought, and tile0 is raised last so it
	/// draws over tile1.
	/// </summary>
	protected void TileFightGo (GridTile tile0, GridTile tile1, Action <AbstractGoTween> HandleTileFightArrived) {
		tile0.foughtInTurn = true;
		tile1.foughtInTurn = true;

		tile1.MoveToFront ();
		tile0.MoveToFront ();

		GoTweenConfig horGoTweenCfg = new GoTweenConfig ();
		// Unit vector from attacker to defender, which the arrival handler reuses to push both
		// tiles apart.
		_fightGoDir = new Vector2 (tile1.xGoal - tile0.xGoal, tile1.yGoal - tile0.yGoal).normalized;

		horGoTweenCfg.floatProp ("x", (2f * tile0.xGoal + 6f * tile1.xGoal) / 8f);
		horGoTweenCfg.floatProp ("y", (2f * tile0.yGoal + 6f * tile1.yGoal) / 8f);

		horGoTweenCfg.easeType = GoEaseType.SineIn;

		horGoTweenCfg.onComplete (HandleTileFightArrived);

		Go.to (tile0, 0.1f, horGoTweenCfg);
	}

	protected Vector2 _fightGoDir;

	/// <summary>
	/// First strike: tile0 recoils to its cell while tile1 takes damage and is knocked along
	/// _fightGoDir. A kill ends the fight with a high-speed death; otherwise tile1 strikes back
	/// after 0.2 s.
	/// </summary>
	protected void HandleTile0FightArrived (AbstractGoTween tween) {

		CancelShakes ();

		ShakeUtil.Go (this, 0.15f, 4f);

		_pendingFight.tile0.character.SetFightElement (0.5f);
		_pendingFight.tile0.ResetSpeed ();
		_pendingFight.tile0.GoTo (_pendingFight.tile0.r, _pendingFight.tile0.c, true, -2);
		_pendingFight.tile0.SmallMoveAddSpeed (-_fightGoDir.x * 400f, -_fightGoDir.y * 400f);

		_pendingFight.tile0.characterData.AttackEnemy (_pendingFight.tile1.characterData);
		_pendingFight.tile0.character.UpdateStatus ();
		_pendingFight.tile1.character.UpdateStatus ();

		_pendingFight.tile1.SmallMoveAddSpeed (_fightGoDir.x * 400f, _fightGoDir.y * 400f, true);

		// The attack tutorial is requested only when the current hero struck with attack 2 or
		// more.
		if (_pendingFight.tile0 == getCurrentHeroTile () && getCurrentHeroTile ().characterData.attack >= 2) {
			TutoManager.instance.RequestShowTutoEndOfTurn (TutoType.Attack, getCurrentHeroTile ().character.status.attackLabel, new Vector2 (Config.tileSize * 0.1f, Config.tileSize * 0.16f), null, null, 20f);
		}

		if (CheckDead (_pendingFight.tile1, _fightGoDir, true)) {
			FightOver ();
		} else {
			Futile.instance.StartDelayedCallback (HandleFlightRiposte, 0.2f);
		}

	}

	/// <summary>
	/// Swaps the roles, so TileFightGo recomputes _fightGoDir from tile1 toward tile0.
	/// </summary>
	protected void HandleFlightRiposte () {
		TileFightGo (_pendingFight.tile1, _pendingFight.tile0, HandleTile1FightArrived);
	}

	/// <summary>
	/// Counterstrike: tile1 recoils while tile0 takes damage and may die at low speed. The fight
	/// ends either way, so each fight is at most one exchange in each direction.
	/// </summary>
	protected void HandleTile1FightArrived (AbstractGoTween tween) {

		CancelShakes ();

		ShakeUtil.Go (this, 0.15f, 4f);

		// If tile0 was merged during the 0.2 s pause, the damage goes to the tile it merged into.
		if (_pendingFight.tile0.mergedIntoTile != null) {
			_pendingFight.tile0 = _pendingFight.tile0.mergedIntoTile as CharacterTile;
		}

		_pendingFight.tile1.character.SetFightElement (0.5f);
		_pendingFight.tile1.ResetSpeed ();
		_pendingFight.tile1.GoTo (_pendingFight.tile1.r, _pendingFight.tile1.c, true, -2);
		_pendingFight.tile1.SmallMoveAddSpeed (-_fightGoDir.x * 400f, -_fightGoDir.y * 400f);

		_pendingFight.tile1.characterData.AttackEnemy (_pendingFight.tile0.characterData);
		_pendingFight.tile1.character.UpdateStatus ();
		_pendingFight.tile0.character.UpdateStatus ();

		_pendingFight.tile0.SmallMoveAddSpeed (_fightGoDir.x * 400f, _fightGoDir.y * 400f, true);

		CheckDead (_pendingFight.tile0, _fightGoDir, false);

		if (_pendingFight.tile1 == getCurrentHeroTile () && getCurrentHeroTile ().characterData.attack >= 2) {
			TutoManager.instance.RequestShowTutoEndOfTurn (TutoType.Attack, getCurrentHeroTile ().character.status.attackLabel, new Vector2 (Config.tileSize * 0.1f, Config.tileSize * 0.16f), null, null, 20f);
		}

		FightOver ();
	}

	/// <summary>
	/// Clearing this lets CheckNextSwipingGridTiles start the next fight or finish the swipe.
	/// </summary>
	protected void FightOver () {
		_pendingFight = null;
	}

	/// <summary>
	/// Returns true and starts the death animation when the tile's character is dead. The cell is
	/// emptied first, so the board treats it as free at once. A dead good guy ends the game only
	/// the first time this happens; a dead enemy adds a kill and may request a boss.
	/// </summary>
	protected bool CheckDead (CharacterTile tile, Vector2 dir, bool highSpeed) {
		if (tile.characterData.IsDead ()) {
			_tiles [tile.r * _columns + tile.c] = null;
			tile.bg.MoveToFront ();
			DeathAnim (tile, dir, highSpeed);
			if (tile.characterData.IsGoodGuy ()) {
				FSoundManager.PlaySound ("maledeath0");

				if (!_gameover) {
					_gameover = true;
					SocialManager.Instance.ReportScore (GenericProgressData.Instance.currentGameSession.kills, "total_kills");
					FSoundManager.PlayMusic ("dungeonintro0");
					Futile.instance.StartDelayedCallback (_page.GameOver, 1f);
					GenericProgressData.Instance.GameOver ();
				}

			} else {
				FSoundManager.PlaySound ("skeletondeath0");

				GenericProgressData.Instance.currentGameSession.KillEnemy (tile.maxType1);
				_page.SetKills (GenericProgressData.Instance.currentGameSession.kills);

				// Kill counts that are multiples of 20 ask for a level 1 boss and multiples of 60
				// for level 2: 40 kills store 1000001 and 120 kills store 1000002. bossOn is only
				// ever raised here, so a pending higher request is kept.
				int bossLevelNextForSure = NextEnemyBossLevelBasedOnKills ();
				if (bossLevelNextForSure >= 1) {
					int bossCodeForSure = 1000000 + bossLevelNextForSure;
					if (GenericProgressData.Instance.currentGameSession.bossOn < bossCodeForSure) {
						GenericProgressData.Instance.currentGameSession.bossOn = bossCodeForSure;
					}
				}

				TutoManager.instance.RequestShowTutoEndOfTurn (TutoType.EnemyDead, _page.GetKillCounterNode (), Vector2.zero, null, null, 25f);

			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Moves the tile onto the current page at the same screen position so it can fly beyond the
	/// grid, spins a character's sprite a full turn toward the push side, and launches the tile
	/// along dir. highSpeed picks the stronger wave (0.033 vs 0.013) and the stronger push (25000
	/// vs 18000). DeathAnimDone follows after 0.4 s.
	/// </summary>
	protected void DeathAnim (GridTile tile, Vector2 dir, bool highSpeed) {
		
		Vector2 globalPos = tile.LocalToGlobal (Vector2.zero);

		tile.RemoveFromContainer ();
		tile.SetPosition (globalPos);
		Main.instance.currentPage.AddChild (tile);

		CharacterTile charTile = tile as CharacterTile;
		
		if (charTile != null) {
			charTile.character.sprite.rotation = 0;
			GoTweenConfig rotationConfig = new GoTweenConfig ().floatProp ("rotation", dir.x > 0f ? 360 : -360);
			rotationConfig.easeType = GoEaseType.QuadOut;
			Go.to (charTile.character.sprite, 2.5f, rotationConfig);
			charTile.WillDie ();
		}

		WaveExploPostProcessing.Get ().StartIt (tile.LocalToGlobal (Vector2.zero), highSpeed?0.033f:0.013f, 0.6f, 0.25f);

		tile.ExpulseBg (dir, highSpeed);

		tile.UnlimitMove ();
		tile.SlowMotion ();
		float distMax = (highSpeed ? 25000f : 18000f);

		tile.SmallMoveAddSpeed (distMax * dir.x, distMax * dir.y, true);

		FxGameUtils.DeathImpact (tile, dir);
		Futile.instance.StartDelayedCallback (DeathAnimDone, tile, 0.4f);
	}

	/// <summary>
	/// Grows the tile by a factor of 1.4, fades it over 0.15 s with a scale wobble, and then
	/// removes it.
	/// </summary>
	protected void DeathAnimDone (object tileObject) {
		GridTile tile = tileObject as GridTile;

		tile.scale *= 1.4f;

		float fadeOutTime = 0.15f;

		FxUtils.FadeOut (tile, fadeOutTime);
		FxUtils.OscilScale (tile, fadeOutTime * 0.5f, 0.5f, 0.5f);

		Futile.instance.StartDelayedCallback (DeathAnimFadeOutDone, tile, fadeOutTime);
	} 

	/// <summary>
	/// Cancels the remaining FxUtils actions before the tile is removed.
	/// </summary>
	protected void DeathAnimFadeOutDone (object tileObject) {
		GridTile tile = tileObject as GridTile;

		FxUtils.CancelActions (tile);

		tile.Remove ();
	}

	/// <summary>
	/// Finds one landing cell per line for a tile entering from the browse start edge. Walking deep
	/// from the edge, each cell that CanMergeOnTile accepts becomes the candidate. An accepted
	/// occupied cell (a merge) is the last one taken, and the first rejected cell ends the walk.
	/// Example: empty, empty, mergeable tile, anything gives the third cell. Threes mode looks only
	/// at the edge cell.
	/// </summary>
	protected List <TileCoords> PossibleCoordsNewTileInTheBoard (GridTile tile, int dir) {

		List <TileCoords> possibleCoords = new List <TileCoords> ();
		{
			TileCoords iterationCoords = new TileCoords (TILE_BROWSE_START [dir]);
			TileCoords incBorder = TILE_BORDER_INC [dir];
			TileCoords incDeep = TILE_DEEP_INC [dir];
			int borderCount = TILE_BROWSE_BORDER_COUNT [dir];
			int deepCount = TILE_BROWSE_DEEP_COUNT [dir];
// SWIPE_MODE_THREES
			if (Config.SWIPE_MODE_THREES) {
				deepCount = 1;
			}

			for (int i = 0; i < borderCount; i++) {
				TileCoords checkCoords = new TileCoords (iterationCoords);

				// (-1, -1) marks that no cell was found, tested through c >= 0.
				TileCoords foundCoords = new TileCoords (-1, -1);
				tile.ResetLineSwiping (false);
				bool fightDone = false;

				for (int j = 0; j < deepCount; j++) {
					GridTile lineTile = GetGridTileNoCheck (checkCoords);

					// Once a merge cell is found fightDone is true, so the next cell falls into
					// the else branch and the walk stops.
					if (!fightDone && tile.CanMergeOnTile (lineTile, true)) {
						foundCoords.Copy (checkCoords);
						if (lineTile != null) {
							fightDone = true;
						}
					} else {
						break;
					}
					checkCoords.Add (incDeep);
				}
				if (foundCoords.c >= 0) {
					possibleCoords.Add (foundCoords);
				}
				iterationCoords.Add (incBorder);
			}
		}
		return possibleCoords;
	}

	/// <summary>
	/// Same walk as PossibleCoordsNewTileInTheBoard, but it starts from the tile's own cell and
	/// stops at the grid edge. A blocking tile is reported through tileToFight when
	/// CanFightWithTile accepts it. Null means the tile cannot move at all, for example against the
	/// wall or an unmergeable tile right in front of it.
	/// </summary>
	protected TileCoords GetSwipeTileCoordsInTheBoard (GridTile tile, int dir, out GridTile tileToFight) {

		tileToFight = null;

		TileCoords incByMove = TILE_DEEP_INC [dir];

		int deepCount = TILE_BROWSE_DEEP_COUNT [dir];
// SWIPE_MODE_THREES
		if (Config.SWIPE_MODE_THREES) {
			deepCount = 1;
		}

		TileCoords checkCoords = new TileCoords (tile);

		TileCoords foundCoords = new TileCoords (-1, -1);
		bool fightDone = false;
		for (int i = 0; i < deepCount; i++) {
			checkCoords.Add (incByMove);
			if (!IsInGrid (checkCoords)) {
				// limit reached
				break;
			}

			GridTile lineTile = GetGridTileNoCheck (checkCoords);
			if (!fightDone && tile.CanMergeOnTile (lineTile)) {
				foundCoords.Copy (checkCoords);
				if (lineTile != null) {
					fightDone = true;
				}
			} else {
				if (tile.CanFightWithTile (lineTile)) {
					tileToFight = lineTile;
				}
				break;
			}
		}

		if (foundCoords.c >= 0) {
			return foundCoords;
		}

		return null;
	}

	protected bool IsInGrid (TileCoords coords) {
		if (coords.c >= 0 && coords.c < _columns && coords.r >= 0 && coords.r < _rows) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// isInDir is false when the neighbour cell is off the grid, which lets callers tell an edge
	/// from an empty cell, since both return null.
	/// </summary>
	protected GridTile GetGridTileNeighbour (GridTile tile, int dir, out bool isInDir) {
		TileCoords neighbour = new TileCoords (tile);
		neighbour.Add (TILE_DEEP_INC [dir]);
		isInDir = IsInGrid (neighbour);
		if (isInDir) {
			return GetGridTileNoCheck (neighbour);
		}
		return null;
	}

	protected GridTile GetGridTile (TileCoords coords) {
		if (IsInGrid (coords)) {
			return GetGridTileNoCheck (coords);
		}
		return null;
	}

	/// <summary>
	/// Indexes without bounds checks, so callers must pass in-grid coordinates: a column just past
	/// the edge would land on a cell of the next row instead of failing.
	/// </summary>
	protected GridTile GetGridTileNoCheck (TileCoords coords) {
		return _tiles [coords.r * _columns + coords.c];
	}

	/// <summary>
	/// These tables are per instance because they depend on the grid size. Each direction starts at
	/// a corner of its entry side: LEFT_RIGHT at bottom-left (0, 0), RIGHT_LEFT at top-right,
	/// BOTTOM_TOP at bottom-right, TOP_BOTTOM at top-left. The border count is the number of lines
	/// and the deep count is the length of each line.
	/// </summary>
	protected void InitTileBrowseStartValues () {
		TILE_BROWSE_START = new TileCoords[4];
		TILE_BROWSE_START [LEFT_RIGHT] = new TileCoords (0, 0);
		TILE_BROWSE_START [RIGHT_LEFT] = new TileCoords (_rows - 1, _columns - 1);
		TILE_BROWSE_START [BOTTOM_TOP] = new TileCoords (0, _columns - 1);
		TILE_BROWSE_START [TOP_BOTTOM] = new TileCoords (_rows - 1, 0);

		TILE_BROWSE_BORDER_COUNT = new int[4];
		TILE_BROWSE_BORDER_COUNT [LEFT_RIGHT] = _rows;
		TILE_BROWSE_BORDER_COUNT [RIGHT_LEFT] = _rows;
		TILE_BROWSE_BORDER_COUNT [BOTTOM_TOP] = _columns;
		TILE_BROWSE_BORDER_COUNT [TOP_BOTTOM] = _columns;
		TILE_BROWSE_DEEP_COUNT = new int[4];
		TILE_BROWSE_DEEP_COUNT [LEFT_RIGHT] = _columns;
		TILE_BROWSE_DEEP_COUNT [RIGHT_LEFT] = _columns;
		TILE_BROWSE_DEEP_COUNT [BOTTOM_TOP] = _rows;
		TILE_BROWSE_DEEP_COUNT [TOP_BOTTOM] = _rows;
	}

	public TileCoords[] TILE_BROWSE_START;
	public int[] TILE_BROWSE_BORDER_COUNT;
	public int[] TILE_BROWSE_DEEP_COUNT;
	public static TileCoords[] TILE_BORDER_INC = new TileCoords[4];
	public static TileCoords[] TILE_DEEP_INC = new TileCoords[4];

	public static Vector2[] DIRECTIONS = new Vector2[4];
	/// <summary>
	/// Direction indices 0 to 3, used to index every per-direction table.
	/// </summary>
	public static int LEFT_RIGHT = 0;
	public static int RIGHT_LEFT = 1;
	public static int BOTTOM_TOP = 2;
	public static int TOP_BOTTOM = 3;

	/// <summary>
	/// True from InitSwipingTiles until just before the done callback runs.
	/// </summary>
	protected bool _swipingGrid = false;
	protected Action <int> _swipeGridDoneAction;
	protected int _swipingDir;
	protected List <GridTile> _swipingTiles = new List<GridTile>();
	protected List <FightTiles> _fightingTiles = new List<FightTiles> ();
	protected FightTiles _pendingFight;
	/// <summary>
	/// Set by StartOfTurn and cleared by TurnPendingOver; it blocks swipes, the wall toggle and
	/// saving.
	/// </summary>
	protected bool _turnPending = false;

	/// <summary>
	/// The type1 at which boss chaining stops, set for each spawn in SwipeGridDone.
	/// </summary>
	protected int _bossChainMaxCharacterId = -1;
	/// <summary>
	/// Head of the boss chain being built; it never starts fights.
	/// </summary>
	protected CharacterTile _bossTile = null;

	protected bool _gameover;
	protected List <CharacterTile> _heroTiles;

	/// <summary>
	/// The per-frame update runs only while the grid is on stage, so swipes and fights pause when
	/// it is removed.
	/// </summary>
	override public void HandleAddedToStage () {
		Futile.instance.SignalUpdate += HandleUpdate;
		base.HandleAddedToStage ();
	}

	public void Bye () {
		foreach (GridTile tile in _tiles) {
			if (tile != null) {
				tile.Bye ();
			}
		}
	}

	override public void HandleRemovedFromStage () {
		Futile.instance.SignalUpdate -= HandleUpdate;
		base.HandleRemovedFromStage ();
	}

	/// <summary>
	/// Centre of cell (r, c) relative to the grid centre: with 4 columns of 100, padding 10 and
	/// width 430, column 0 is at x = -165 and column 3 at 165.
	/// </summary>
	public Vector2 TileGoalCoords (int r, int c) {
		return new Vector2 (-_width * 0.5f + (_tileSize + _tilePadding) * c + _tileSize * 0.5f, -_height * 0.5f + (_tileSize + _tilePadding) * r + _tileSize * 0.5f);
	}

	protected Vector2 PosBottomLeft () {
		return GlobalToLocal (new Vector2 (-Futile.screen.halfWidth, -Futile.screen.halfHeight));
	}

	protected Vector2 PosTopRight () {
		return GlobalToLocal (new Vector2 (Futile.screen.halfWidth, Futile.screen.halfHeight));
	}

	/// <summary>
	/// Start point just outside the screen on the side tiles come from, aligned with the target
	/// column or row. Moving up starts half a tile below the bottom edge; moving left starts half a
	/// tile past the right edge.
	/// </summary>
	public Vector2 TileFallingStartCoords (int r, int c, Vector2 dir) {

		if (dir.x == 0) {
			if (dir.y > 0) {
				return new Vector2 (-_width * 0.5f + (_tileSize + _tilePadding) * c + _tileSize * 0.5f, PosBottomLeft ().y - _tileSize * 0.5f);
			} else {
				return new Vector2 (-_width * 0.5f + (_tileSize + _tilePadding) * c + _tileSize * 0.5f, PosTopRight ().y + _tileSize * 0.5f);
			}
		} else {
			if (dir.x < 0) {
				return new Vector2 (PosTopRight ().x + _tileSize * 0.5f, -_height * 0.5f + (_tileSize + _tilePadding) * r + _tileSize * 0.5f);
			} else {
				return new Vector2 (PosBottomLeft ().x - _tileSize * 0.5f, -_height * 0.5f + (_tileSize + _tilePadding) * r + _tileSize * 0.5f);
			}
		}
	}

	public void Layout () {
		CancelShakes ();
	}

	/// <summary>
	/// Swipe names give the motion: a left swipe moves tiles from right to left.
	/// </summary>
	public void SwipeLeft () {
		Swipe (RIGHT_LEFT);
	}

	public void SwipeRight () {
		Swipe (LEFT_RIGHT);
	}

	public void SwipeDown () {
		Swipe (TOP_BOTTOM);
	}

	public void SwipeUp () {
		Swipe (BOTTOM_TOP);
	}

	private int _testCoutdown = 0;

	protected bool _endOfTurnfirstTurn;

	/// <summary>
	/// Saving is refused while a turn is in progress.
	/// </summary>
	public bool CanSave () {
		return !_turnPending;
	}

	public bool TurnPending () {
		return _turnPending;
	}

	/// <summary>
	/// True only when every cell is filled and no tile can merge with, or fight, any in-grid
	/// neighbour in any of the four directions.
	/// </summary>
	protected bool IsGridFull () {
		bool answer = true;
		foreach (GridTile tile in _tiles) {
			if (tile != null) {  
				for (int dir = 0; dir < 4; dir++) {
					bool isInDir;
					GridTile neighbour = GetGridTileNeighbour (tile, dir, out isInDir);						
					if (isInDir) {
						if (tile.CanMergeOnTile (neighbour)) {
							answer = false;
							break;
						}
						if (tile.CanFightWithTile (neighbour)) {
							answer = false;
							break;
						}
					}
				}
			} else {
				answer = false;
			}
			if (!answer) {
				break;
			}
		}
		return answer;
	}

	/// <summary>
	/// Same test restricted to direction dir; any empty cell still counts as not full, even one
	/// that no tile could move into.
	/// </summary>
	protected bool IsGridFull (int dir) {
		bool answer = true;
		foreach (GridTile tile in _tiles) {
			if (tile != null) {  
				bool isInDir;
				GridTile neighbour = GetGridTileNeighbour (tile, dir, out isInDir);
				if (isInDir) {
					tile.ResetLineSwiping (true);
					if (tile.CanMergeOnTile (neighbour)) {
						answer = false;
						break;
					}
					tile.ResetLineSwiping (true);
					if (tile.CanFightWithTile (neighbour)) {
						answer = false;
						break;
					}
				}
			} else {
				answer = false;
			}
			if (!answer) {
				break;
			}
		}
		return answer;
	}

	public void CancelShakes () {
		ShakeUtil.Cancel (this);
		CenteredOscilUtil.Cancel (this);
	}

	/// <summary>
	/// Rocks the grid by 4 units along the swipe direction to show the move is blocked.
	/// </summary>
	protected void ShakeItFull (int dir) {
		CancelShakes ();
		Vector2 incDir = DIRECTIONS [dir];
		CenteredOscilUtil.Go (this, 0.5f, 4f * incDir.x, 0.15f, 4f * incDir.y, 0.15f);
	}

	/// <summary>
	/// Starts a turn unless one is pending or the game is over. Because ok and noFx are both true,
	/// a direction with no possible move only shakes the grid and returns. At night, if the whole
	/// board is stuck, it also forces a new day and closes the turn after 0.5 s.
	/// </summary>
	protected void Swipe (int dir) {
		if (_turnPending) {
			return;
		}
		if (_gameover) {
			return;
		}
		if (IsGridFull (dir)) {
			bool ok = true;
			bool noFx = true;
			if (_dayCountdown < 0) {
				if (IsGridFull ()) {
					StartOfTurn ();
					WarTime ();
					UpdateDayNightProgress ();
					_page.ShakePeaceTimeBlocked ();
					Futile.instance.StartDelayedCallback (EndOfTurn, false, 0.5f);
				}
			}

			if (ok) {
				ShakeItFull (dir);
			}
			if (noFx) {
				return;
			}
		}
		// StartOfTurn sets _turnPending before the swipe, so further input waits for the whole
		// turn.
		StartOfTurn ();
		FSoundManager.PlaySound ("woosh0", 0.3f);
		SwipeGrid (dir, SwipeGridDone);
	}

	/// <summary>
	/// Boss phase check: bossOn 2 means a boss was spawned. The phase lasts while the chain head
	/// exists or any character with type1 1003 or more is on the board.
	/// </summary>
	protected bool CheckBossOn () {
		if (GenericProgressData.Instance.currentGameSession.bossOn == 2) {
			if (_bossTile != null) {
				return true;
			} else {
				foreach (GridTile tile in _tiles) {
					CharacterTile character = tile as CharacterTile;
					if (character != null) {
						if (character.type1 >= 1003) {
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Before 10 kills both countdowns are stretched by ratio = 1 + 0.5 * (10 - kills) / 10. With 0
	/// kills the ratio is 1.5, so an enemy countdown of 8 becomes 12; with 4 kills it is 1.3.
	/// </summary>
	protected void ModulateEnemyDangerCountDown (bool firstTurn) {
		if (GenericProgressData.Instance.currentGameSession.kills < 10) {
			float decreaseKillCount = -GenericProgressData.Instance.currentGameSession.kills + 10;
			float moduleRatio = 1f + 0.5f * decreaseKillCount / 10;
			_enemyCountdown = (int)(_enemyCountdown * moduleRatio);
			_dangerZoneCountdown = (int)(_dangerZoneCountdown * moduleRatio);
		}
	}

	/// <summary>
	/// Schedules when the next enemy comes and when its warning starts. int.MaxValue - 1 means no
	/// enemy is scheduled; int.MaxValue means paused while a boss lives, which DelayedEndOfTurn
	/// re-evaluates. newEnemiesPending counts enemies that are about to be placed but are not on
	/// the board yet.
	/// </summary>
	protected void ResetEnemycountDown (bool firstTurnOfWarTime = false, int newEnemiesPending = 0) {
		int countDown;

		if (_dayCountdown < 0) {
			countDown = int.MaxValue - 1;
			_dangerZoneCountdown = countDown;
			_enemyCountdown = countDown;

		} else if (CheckBossOn ()) {
			countDown = int.MaxValue;
			_dangerZoneCountdown = countDown;
			_enemyCountdown = countDown;

		} else {
			if (GenericProgressData.Instance.currentGameSession.bossOn == 2) {
				GenericProgressData.Instance.currentGameSession.bossOn = 0;
			}
			bool shuoldModuleDowner = false;
			// Stronger heroes get shorter waits. With no hero, the fixed 9 and 6 are used and the
			// first-kill timing below is not applied.
			if (getCurrentHeroTile () == null) {
				shuoldModuleDowner = true;
				_enemyCountdown = 9;
				_dangerZoneCountdown = 6;
			} else if (getCurrentHeroTile ().characterData.attack > 16) {
				_enemyCountdown = RXRandom.Range (3, 7);
				_dangerZoneCountdown = 4;
			} else if (getCurrentHeroTile ().characterData.attack > 8) {
				_enemyCountdown = RXRandom.Range (4, 8);
				_dangerZoneCountdown = 5;
			} else if (getCurrentHeroTile ().characterData.attack > 4) {
				_enemyCountdown = RXRandom.Range (5, 11);
				_dangerZoneCountdown = 6;
			} else {
				_enemyCountdown = RXRandom.Range (6, 12);
				_dangerZoneCountdown = 7;
			}

			// A pending boss request adds 3 turns to the wait.
			int bossLevelNext = NextEnemyWantBossLevel ();
			if (bossLevelNext >= 1) {
				_enemyCountdown += 3;
			}


			ModulateEnemyDangerCountDown (shuoldModuleDowner);

			// Keeps the warning strictly before the enemy: danger 7 with enemy 6 becomes 5.
			if (_dangerZoneCountdown >= _enemyCountdown && _dangerZoneCountdown < int.MaxValue - 1) {
				_dangerZoneCountdown = _enemyCountdown - 1;
			}

			// A boss that would arrive after nightfall is cancelled for now. Otherwise bossOn =
			// 1000 + level marks the next enemy as a boss of that level.
			if (bossLevelNext >= 1) {
				if (_enemyCountdown > _dayCountdown) {
					countDown = int.MaxValue - 1;
					_dangerZoneCountdown = countDown;
					_enemyCountdown = countDown;
				} else {
					GenericProgressData.Instance.currentGameSession.bossOn = 1000 + bossLevelNext;
				}
			}

// LIMIT the first kill based on time count down
			if (GenericProgressData.Instance.currentGameSession.kills < 1) {
				// On the first war turn of a day of 6 or more, the enemy is set to half the day:
				// with a day of 25 that is 12, and the warning comes a random few turns earlier.
				// Otherwise an enemy due after nightfall is cancelled.
				if (firstTurnOfWarTime && _dayCountdown >= 6 && !shuoldModuleDowner) {
					_enemyCountdown = (int)(_dayCountdown * 0.5f);
					_dangerZoneCountdown = _enemyCountdown - RXRandom.Range (1, Math.Min ((int)(_dayCountdown * 0.25f), 6));
				} else if (_enemyCountdown > _dayCountdown) {
					countDown = int.MaxValue - 1;
					_dangerZoneCountdown = countDown;
					_enemyCountdown = countDown;
				}
			}
				
			int tmpGap = 1;
			// A warning due within the last turn before night is moved back to dayCountdown - 1
			// when that is less than 4 turns earlier and at most two enemies would be on the
			// board; otherwise the enemy is cancelled. Example: day 10 and danger 11 gives danger
			// 9.
			if (_dangerZoneCountdown < int.MaxValue - 1 && _dangerZoneCountdown >= _dayCountdown - tmpGap) {
				if (_dayCountdown > tmpGap) {
					if (EnemiesCount () + newEnemiesPending > 2) {
						countDown = int.MaxValue - 1;
						_dangerZoneCountdown = countDown;
						_enemyCountdown = countDown;
					} else {
						int newVal = _dayCountdown - tmpGap;
						if (_dangerZoneCountdown - newVal < 4) {
							_dangerZoneCountdown = newVal;
						} else {
							countDown = int.MaxValue - 1;
							_dangerZoneCountdown = countDown;
							_enemyCountdown = countDown;
						}
					}
				} else {
					countDown = int.MaxValue - 1;
					_dangerZoneCountdown = countDown;
					_enemyCountdown = countDown;
				}
			}
		}
	}

	/// <summary>
	/// Counts character tiles that are not heroes.
	/// </summary>
	protected int EnemiesCount () {
		int count = 0;
		foreach (GridTile tile in _tiles) {
			if (tile is CharacterTile && !isAHero (tile)) {
				count++;
			}
		}
		return count;
	}

	protected int TilesCount () {
		int count = 0;
		foreach (GridTile tile in _tiles) {
			if (tile != null) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Runs when a swipe settles. Countdowns tick down unless disabled. An enemy is spawned when
	/// its countdown reaches 0 and a hero exists; otherwise a regular item is spawned. Warning
	/// level 2 or 3 turns that enemy into a boss chain up to type1 1004 or 1005.
	/// </summary>
	protected void SwipeGridDone (int dir) {
		GridTile afterTile = null;
		// Before the first kill, the countdown holds still during the night.
		if (GenericProgressData.Instance.currentGameSession.kills >= 1 || _dayCountdown >= 0) {
			if (_enemyCountdown < int.MaxValue - 1) {
				_dangerZoneCountdown--;
				_enemyCountdown--;
			}
		}

		_bossChainMaxCharacterId = -1;
		_bossTile = null;
			
		if (afterTile == null) {
			if (getCurrentHeroTile () != null && _enemyCountdown <= 0) {
				bool iamTheBoss = false;
				int warningLvel = WarningLevel ();
				if (warningLvel == 2) {
					iamTheBoss = true;
					_bossChainMaxCharacterId = 1004;
				} else if (warningLvel == 3) {
					iamTheBoss = true;
					_bossChainMaxCharacterId = 1005;
				}
// trigger an enemy
				afterTile = new CharacterTile (this, -1, -1);
				if (iamTheBoss) {
					afterTile.InitType (1000);

					GenericProgressData.Instance.currentGameSession.bossOn = 2;
					_bossTile = afterTile as CharacterTile;
				} else {
					// Beyond 25 kills some enemies are advanced. With x = kills - 25, the chance
					// is x / 200 below 100 and 1 - 0.5 / ((x + 100) / 200) from 100 on, so x = 100
					// gives 0.5 and x = 300 gives 0.75. Among advanced enemies, type 1002 uses x -
					// 75 the same way with 600 and 1200: 125 kills give 25 / 1200.
					float ratioAdvanced = 0;
					float advancedMonsterWay = GenericProgressData.Instance.currentGameSession.kills;
					advancedMonsterWay -= 25;
					if (advancedMonsterWay >= 0) {
						if (advancedMonsterWay < 100) {
							ratioAdvanced = advancedMonsterWay / 200;
						} else {
							ratioAdvanced = 1 - 0.5f / ((advancedMonsterWay + 100) / 200);
						}
					}
					if (RXRandom.Float () < ratioAdvanced) {
						ratioAdvanced = 0;
						float guardianMonsterWay = advancedMonsterWay;
						guardianMonsterWay -= 75;
						if (guardianMonsterWay >= 0) {
							if (guardianMonsterWay < 600) {
								ratioAdvanced = guardianMonsterWay / 1200;
							} else {
								ratioAdvanced = 1 - 0.5f / ((guardianMonsterWay + 600) / 1200);
							}
						}
						if (RXRandom.Float () < ratioAdvanced) {
							afterTile.InitType (1002);
						} else {
							afterTile.InitType (1001);
						}
					} else {
						afterTile.InitType (1000);
						// Early basic enemies start with extra remaining life: at 0 kills it is
						// drawn from RXRandom.Range(7, 10).
						if (GenericProgressData.Instance.currentGameSession.kills < 25) {
							int moreLifeMin = (int)(7 + 2 * GenericProgressData.Instance.currentGameSession.kills / 25);
							int moreLifeMax = Math.Max (moreLifeMin + 2, 10);
							((CharacterTile)afterTile).startWithRemainingLife = RXRandom.Range (moreLifeMin, moreLifeMax);
						}
					}
				}

				// Passes 1 because the new enemy is not on the board yet when EnemiesCount runs.
				ResetEnemycountDown (false, 1);

				if (_dayCountdown < 0) {
					(afterTile as CharacterTile).SetWallsProtection (true, -1);
				}
			} else {
				afterTile = GetRegularNewTile ();
			}
		}
		// A boss goes through ChainBossTileDone, which builds it up from several drops onto the
		// same cell.
		if (_bossTile != null) {
			FSoundManager.PlaySound ("skeletonboss0");
			AddNewTileInTheBoard (_bossTile, dir, ChainBossTileDone);
		} else {
			if (afterTile != null) {
				Action <int> proceedAddTileDone = AddSwipeTileDone;
				if (afterTile is CharacterTile) {
					if (_dayCountdown < 0) {
						FSoundManager.PlaySound ("skeletonsleepy1", 0.5f);
					} else {
						FSoundManager.PlaySound ("skeletonbase0");
					}
				}

				// In 2P mode each turn adds a second regular tile before the turn ends.
				if (GenericProgressData.Instance.currentGameSession.is2PMode ()) {
					proceedAddTileDone = AddOneMoreTileAfterSwipe;
				}
// regular add
				AddNewTileInTheBoard (afterTile, dir, proceedAddTileDone);
			} else {
				AddSwipeTileDone (dir);
			}
		}

	}

	protected void AddOneMoreTileAfterSwipe (int dir) {
		AddNewTileInTheBoard (GetRegularNewTile (), dir, AddSwipeTileDone);
	}

	/// <summary>
	/// Chooses an attack tile with a chance set by the hero's attack, plus a bonus when 3 or more
	/// enemies are on the board, capped at 0.5. Otherwise a second draw picks defense or health
	/// half and half. Example: attack 10 with 4 enemies gives 0.16 + 0.225 = 0.385.
	/// </summary>
	protected GridTile GetRegularNewTile () {
		
		GridTile newTile = null;

		float attackChanceTime;

		if (getCurrentHeroTile () == null) {
			attackChanceTime = 0.4f;
		} else if (getCurrentHeroTile ().characterData.attack > 16) {
			attackChanceTime = 0.09f;
		} else if (getCurrentHeroTile ().characterData.attack > 8) {
			attackChanceTime = 0.16f;
		} else if (getCurrentHeroTile ().characterData.attack > 4) {
			attackChanceTime = 0.28f;
		} else {
			attackChanceTime = 0.4f;
		}

		int enemiesCount = EnemiesCount ();
		if (enemiesCount >= 3) {

			if (enemiesCount == 3) {
				attackChanceTime += 0.175f;
			} else if (enemiesCount == 4) {
				attackChanceTime += 0.225f;
			} else if (enemiesCount == 5) {
				attackChanceTime += 0.275f;
			} else {
				attackChanceTime += 0.325f;
			}
		}

		if (attackChanceTime > 0.5f) {
			attackChanceTime = 0.5f;
		}

		if (RXRandom.Float () < attackChanceTime) {
			newTile = new AttackTile (this, -1, -1);
		} else if (RXRandom.Float () < 0.5f) {
			newTile = new DefenseTile (this, -1, -1);
		} else {
			newTile = new HealthTile (this, -1, -1);
		}
		return newTile;
	}

	/// <summary>
	/// Builds a boss by dropping a CharacterTile of the current type1 onto the previous tile's
	/// cell, each landing calling back here for the next drop. When the new tile's type1 is within
	/// one of the chain maximum, _bossTile is cleared, so that drop's callback closes the turn
	/// through the first branch.
	/// </summary>
	protected void ChainBossTileDone (int dir) {
		if (_bossTile == null) {
			AddSwipeTileDone (dir); // shouldnt happen
		} else if (_bossTile.type1 >= _bossChainMaxCharacterId) {
			_bossTile = null;
			AddSwipeTileDone (dir);
		} else {
			CharacterTile previous = _bossTile;
			_bossTile = new CharacterTile (this, -1, -1);
			_bossTile.InitType (previous.type1);

			AddNewTileInTheBoard (_bossTile, dir, ChainBossTileDone, new TileCoords (previous));

			if (_bossTile.type1 >= _bossChainMaxCharacterId - 1) {
				_bossTile = null;
			}
		}
	}

	/// <summary>
	/// Boss level from the kill count: 0 kills or a non-multiple of 20 gives 0, 20 or 40 gives 1,
	/// and 60 or 120 gives 2.
	/// </summary>
	protected int NextEnemyBossLevelBasedOnKills () {
		int nextBossKimoSabeyLevel = 0;
		if (GenericProgressData.Instance.currentGameSession.kills > 0) {
			if (GenericProgressData.Instance.currentGameSession.kills % 60 == 0) {
				nextBossKimoSabeyLevel = 2;
			} else if (GenericProgressData.Instance.currentGameSession.kills % 20 == 0) {
				nextBossKimoSabeyLevel = 1;
			} 
		} 
		return nextBossKimoSabeyLevel;
	}

	/// <summary>
	/// bossOn values from 1000000 up encode a requested boss level as 1000000 + level.
	/// </summary>
	protected int NextEnemyWantBossLevel (bool basedOnKills = true) {
		int nextBossKimoSabeyLevel = 0;
		if (GenericProgressData.Instance.currentGameSession.bossOn >= 1000000) {
			nextBossKimoSabeyLevel = GenericProgressData.Instance.currentGameSession.bossOn - 1000000;
		}
		return nextBossKimoSabeyLevel;
	}

	/// <summary>
	/// bossOn values from 1000 to 999999 encode the level of a boss scheduled as the next enemy.
	/// </summary>
	protected int NextEnemyIsBossLevel () {
		int nextBossKimoSabeyLevel = 0;
		if (GenericProgressData.Instance.currentGameSession.bossOn >= 1000 && GenericProgressData.Instance.currentGameSession.bossOn < 1000000) {
			nextBossKimoSabeyLevel = GenericProgressData.Instance.currentGameSession.bossOn - 1000;
		}
		return nextBossKimoSabeyLevel;
	}

	/// <summary>
	/// Returns 0 at night before the first kill or while the warning countdown is above 0. Once it
	/// reaches 0, it returns 1 for a normal enemy and 2 or 3 for a scheduled boss of level 1 or 2.
	/// </summary>
	protected int WarningLevel () {
		if (_dayCountdown < 0 && GenericProgressData.Instance.currentGameSession.kills < 1) {
			return 0;
		}
		int level = (_dangerZoneCountdown <= 0 ? 1 : 0);
		if (level == 1) {
			level = NextEnemyIsBossLevel () + 1;
		}
		return level;
	}

	protected void UpdateWarning () {
		int warningLevel = WarningLevel ();
		// Urgency rises as the enemy nears: 1 - min(1, enemy / 5) gives 0 at 5 or more turns, 0.6
		// at 2 and 1 at 0.
		bool soundPlayed = _page.Warning (warningLevel, _dayCountdown < 0, 1f - Mathf.Min (1f, _enemyCountdown / 5f));
		if (soundPlayed && warningLevel == 1) {
			TutoManager.instance.RequestShowTutoEndOfTurn (TutoType.Radar, _page.GetKillCounterNode (), Vector2.zero, null, null, 25f);

		}
	}

	protected void AddSwipeTileDone (int dir) {
		EndOfTurn (false);
	}

	public bool IsGameOver () {
		return _gameover;
	}

	public bool gameover {
		get { 
			return _gameover;
		}
	}

	/// <summary>
	/// Starts a new game with a 25-turn first day, schedules enemies as for the first war turn,
	/// marks the turn pending, and drops the first hero after 0.65 s.
	/// </summary>
	protected void FirstTurn () {
		NewDay (true);
		_gameover = false;
		ResetEnemycountDown (true);
		StartOfTurn ();
		Futile.instance.StartDelayedCallback (FirstTurnDelayed, 0.65f);
	}

	/// <summary>
	/// Builds a fixed board: a hero at row 1, column 2, between two attack tiles.
	/// </summary>
	protected void FirstTurnTestInitGrid () {

		GenericProgressData.Instance.currentGameSession.currentHeroIndex = 0;
		_heroTiles = new List <CharacterTile> ();

		CharacterTile newHeroTile = new CharacterTile (this, 1, 2);
		newHeroTile.InitType (0);
		newHeroTile.param0 = 0;
		AddNewTileInTheBoardNotAnimated (newHeroTile);
		newHeroTile.character.UpdateStatus ();

		_heroTiles.Add (newHeroTile);
		
// TILES

			GridTile defTile = new AttackTile (this, 1, 1);
			defTile.InitType (0);
			AddNewTileInTheBoardNotAnimated (defTile);

			defTile = new AttackTile (this, 1, 3);
			defTile.InitType (0);
			AddNewTileInTheBoardNotAnimated (defTile);

	}

	/// <summary>
	/// currentHeroIndex comes from the session and must be a valid position in _heroTiles.
	/// </summary>
	protected CharacterTile getCurrentHeroTile () {
		if (_heroTiles == null) {
			return null;
		}
		if (_heroTiles.Count == 0) {
			return null;
		}
		return _heroTiles [GenericProgressData.Instance.currentGameSession.currentHeroIndex];
	}

	/// <summary>
	/// Each hero plays 3 turns before the next hero takes over, wrapping back to 0; the first turn
	/// does not count.
	/// </summary>
	protected void nextPlayer () {

		if (!_endOfTurnfirstTurn) {
			GenericProgressData.Instance.currentGameSession.currentHeroTurns++;


			if (GenericProgressData.Instance.currentGameSession.currentHeroTurns >= 3) {
				GenericProgressData.Instance.currentGameSession.currentHeroTurns = 0;

				GenericProgressData.Instance.currentGameSession.currentHeroIndex++;
				if (GenericProgressData.Instance.currentGameSession.currentHeroIndex >= _heroTiles.Count) {
					GenericProgressData.Instance.currentGameSession.currentHeroIndex = 0;
				}
			}

		}

		ShowCurrentPlayer (true, true);
	}

	/// <summary>
	/// In 2P mode the second hero, with param0 1, enters from (dir + 2) mod 4, which swaps
	/// horizontal for vertical: 1 (RIGHT_LEFT) becomes 3 (TOP_BOTTOM).
	/// </summary>
	protected void FirstHeroAdded (int dir) {
		if (GenericProgressData.Instance.currentGameSession.is2PMode ()) {
			CharacterTile newHeroTile = new CharacterTile (this, -1, -1);
			newHeroTile.InitType (0);
			newHeroTile.param0 = 1;

			int dir2 = dir + 2;
			if (dir2 >= 4) {
				dir2 -= 4;
			}
			AddNewTileInTheBoard (newHeroTile, dir2, FirstTurnDone);
			_heroTiles.Add (newHeroTile);
		} else {
			FirstTurnDone (dir);
		}
	}

	/// <summary>
	/// Drops the first hero from a random direction; FirstHeroAdded runs once it has landed.
	/// </summary>
	protected void FirstTurnDelayed () {

		GenericProgressData.Instance.currentGameSession.currentHeroIndex = 0;
		_heroTiles = new List <CharacterTile> ();

		CharacterTile newHeroTile = new CharacterTile (this, -1, -1);
		newHeroTile.InitType (0);
		newHeroTile.param0 = 0;
		int dir = RXRandom.Int (4);
		AddNewTileInTheBoard (newHeroTile, dir, FirstHeroAdded);
		_heroTiles.Add (newHeroTile);
	}

	protected void FirstTurnDone (int dir) {
		if (FirstTurnTests (dir)) {
			return;
		}

		EndOfTurn (true);
	}

	/// <summary>
	/// While _testCoutdown is above 0, extra type1 1000 enemies are dropped one at a time before
	/// the first end of turn.
	/// </summary>
	private bool FirstTurnTests (int dir) {
		if (_testCoutdown > 0) {
			CharacterTile testTile = new CharacterTile (this, -1, -1);
			testTile.InitType (1000);
			AddNewTileInTheBoard (testTile, dir, FirstTurnDone);
			_testCoutdown--;

			return true;
		}

		return false;
	}

	/// <summary>
	/// Opens a turn: a delayed save is cancelled, input is blocked, end-of-turn actions still
	/// queued from before are dropped, and every tile and the tutorial manager are notified.
	/// </summary>
	protected void StartOfTurn () {
		_page.CancelSaveWithDelay ();
		_turnPending = true;
		_beforeEndOfTurnActions.Clear ();

		foreach (GridTile tile in _tiles) {
			if (tile != null) {
				tile.StartOfTurn ();
			}
		}

		TutoManager.instance.StartOfTurn ();
	}

	/// <summary>
	/// Queues an action to run before the turn closes; the same delegate is queued only once.
	/// </summary>
	public void AddEndOfTurnAction (Action a) {
		if (!_beforeEndOfTurnActions.Contains (a)) {
			_beforeEndOfTurnActions.Add (a);
		}
	}

	protected List<Action> _beforeEndOfTurnActions = new List <Action> ();

	/// <summary>
	/// Runs only the first queued action and reports that it did, which halts DelayedEndOfTurn. The
	/// action has to lead back to EndOfTurn, as the achievement popups do through
	/// EndOfTurnNotFirstTurn; otherwise _turnPending stays set.
	/// </summary>
	protected bool CheckBeforeEndOfTurnActions () {
		if (_beforeEndOfTurnActions.Count > 0) {
			Action a = _beforeEndOfTurnActions [0];
			_beforeEndOfTurnActions.RemoveAt (0);
			a.Invoke ();
			return true;
		}
		return false;

	}

	protected void EndOfTurnNotFirstTurn () {
		EndOfTurn (false);
	}

	/// <summary>
	/// Takes object because the delayed callback carries its argument that way; the boxed bool says
	/// whether this is the first turn.
	/// </summary>
	protected void EndOfTurn (object firstTurnObject) {
		Futile.instance.StartDelayedCallback (DelayedEndOfTurn, firstTurnObject, 0.05f);
	}

	/// <summary>
	/// Closes a turn in this order: queued actions, per-tile end of turn, day and night
	/// bookkeeping, enemy scheduling, warnings and tutorials, and finally TurnPendingOver, which
	/// reopens input.
	/// </summary>
	protected void DelayedEndOfTurn (object firstTurnObject) {
		_endOfTurnfirstTurn = (bool)firstTurnObject;

// in case: add losange cheesy after end of turn
		if (CheckBeforeEndOfTurnActions ()) {
			return;
		}
		foreach (GridTile tile in _tiles) {
			if (tile != null) {
				tile.EndOfTurn ();
			}
		}

		// Outside threes mode, daytime ticks down one step per turn, and going below 0 starts the
		// night. At night, a fully stuck board ends the night with a new day.
		if (_dayCountdown >= 0) {
			if (!Config.SWIPE_MODE_THREES) {
				_dayCountdown--;
				if (_dayCountdown < 0) {
					PeaceTime ();
				}
			}
		} else {
			if (IsGridFull ()) {
				WarTime ();
			}
		}

		UpdateDayNightProgress ();

		// Reschedules enemies when a new day has just begun (dayCountdown equals maxDayCount) or
		// when a boss phase paused the countdown at int.MaxValue.
		if (_enemyCountdown > 100 && _dayCountdown >= 0) {
			if (GenericProgressData.Instance.currentGameSession.maxDayCount == _dayCountdown || _enemyCountdown == int.MaxValue) {
				ResetEnemycountDown (GenericProgressData.Instance.currentGameSession.maxDayCount == _dayCountdown);
			}
		}
		UpdateWarning ();

		GenericProgressData.Instance.currentGameSession.turns++;

// BEFORE USER INPUT
		foreach (GridTile tile in _tiles) {
			if (tile != null) {
				// The max-life tutorial points at the first health tile whose ImproveMaxLifeLevel
				// is 0 or more.
				HealthTile prorgressTile = tile as HealthTile;
				if (prorgressTile != null) {
					if (prorgressTile.ImproveMaxLifeLevel () >= 0) {
						TutoManager.instance.RequestShowTutoEndOfTurn (TutoType.MaxLifePotion, prorgressTile, Vector2.zero, null, null, 30f);
						break;
					}
				}
			}
		}

		if (!TutoManager.instance.IsTutoAlreadyShown (TutoType.Overwhelm) && EnemiesCount () >= 3) {
			TutoManager.instance.RequestShowTutoEndOfTurn (TutoType.Overwhelm, null, Vector2.zero, null, null, 50f);

		}

		// The food tutorial points at the first health tile with a negative ImproveMaxLifeLevel.
		// healthTile is reset for each health tile that fails the test, so it is non-null only
		// after the break.
		if (!TutoManager.instance.IsTutoAlreadyShown (TutoType.PickFood) && !getCurrentHeroTile ().characterData.IsFullHealth ()) {
				
			HealthTile healthTile = null;
			foreach (GridTile tile in _tiles) {
				healthTile = tile as HealthTile;
				if (healthTile != null) {
					if (healthTile.ImproveMaxLifeLevel () < 0) {
						break;
					}
					healthTile = null;
				}
			}

			if (healthTile != null) {
				TutoManager.instance.RequestShowTutoEndOfTurn (TutoType.PickFood, healthTile, Vector2.zero, null, null, 30f);
			}
		}

		// When the tutorial manager reports a tutorial at end of turn, input reopens 0.5 s later.
		if (_page.IsLosangeShown ()) {
			TurnPendingOver ();
		} else {
			if (TutoManager.instance.EndOfTurn ()) {
				Futile.instance.StartDelayedCallback (TurnPendingOver, 0.5f);
			} else {
				TurnPendingOver ();
			}
		}

	}

	/// <summary>
	/// The hero index moves on before the save is attempted, so a save records the next hero to
	/// play.
	/// </summary>
	protected void TurnPendingOver () {
		nextPlayer ();

		_turnPending = false;

		_page.TrySaving ();
	}

	/// <summary>
	/// By day, the ratio is the remaining share of the day, weighted five parts linear to one part
	/// exponential ease-out. By night, it is free cells over the free cells counted at dusk, with
	/// at least 1 free cell and a cap of 1. With 6 free at dusk and 3 now the ratio is 0.5, which
	/// triggers the sunset tutorial.
	/// </summary>
	protected void UpdateDayNightProgress () {
		float ratio = 1f;
		if (_dayCountdown >= 0) {
			ratio = (float)_dayCountdown / (float)GenericProgressData.Instance.currentGameSession.maxDayCount;
			ratio = (GoEaseExponential.EaseOut (ratio, 0, 1f, 1f) + 5f * ratio) / 6f;
		} else {
			ratio = (float)Math.Max (1, _tiles.Length - TilesCount ()) / (float)GenericProgressData.Instance.currentGameSession.maxNightTilesCount;
			if (ratio > 1) {
				ratio = 1;
			}
			if (ratio <= 0.5f && !TutoManager.instance.IsTutoAlreadyShown (TutoType.SunSets)) {
				TutoManager.instance.RequestShowTutoEndOfTurn (TutoType.SunSets, _page.GetDayNightNode (), Vector2.zero, null, null, 25f);

			}
		}

		_page.SetDayNight (_dayCountdown < 0, ratio);
	}

	/// <summary>
	/// Stores the free cells at dusk, at least 1, as the night's reference for
	/// UpdateDayNightProgress, so its division never uses 0.
	/// </summary>
	protected void PeaceTime () {
		if (_gameover) {
			return;
		}
		
		GenericProgressData.Instance.currentGameSession.maxNightTilesCount = Math.Max (1, _tiles.Length - TilesCount ());
		_page.PeaceTime (true);
		
	}

	/// <summary>
	/// Walls every character; if the peace-time tutorial is shown, input stays blocked for 0.5 s.
	/// </summary>
	public void PeaceTimePanelDone () {
		foreach (GridTile tile in _tiles) {
			CharacterTile character = tile as CharacterTile;
			if (character != null) {
				character.SetWallsProtection (true, 0);
			}
		}
		if (TutoManager.instance.RequestShowTutoNow (TutoType.PeaceTime, 0.25f, null, Vector2.zero, null, null, 50f)) {
			_turnPending = true;
			Futile.instance.StartDelayedCallback (TurnPendingOver, 0.5f);
		}
	}

	/// <summary>
	/// Starts a new 20-turn day. Before the first kill, with an enemy scheduled, the warning is
	/// kept at 1 or more and the enemy at least one turn after it.
	/// </summary>
	protected void WarTime () {
		if (_gameover) {
			return;
		}
		NewDay ();
		_page.WarTime (true);

		if (GenericProgressData.Instance.currentGameSession.kills < 1 && _enemyCountdown <= 100) {
			if (_dangerZoneCountdown <= 0) {
				_dangerZoneCountdown = 1;
			}
			if (_enemyCountdown <= _dangerZoneCountdown) { // must never hapen, anyway
				_enemyCountdown = _dangerZoneCountdown + 1;
			}
		}
	}

	/// <summary>
	/// Removes the walls from every character once the war-time panel is done.
	/// </summary>
	public void WarTimePanelDone () {
		foreach (GridTile tile in _tiles) {
			CharacterTile character = tile as CharacterTile;
			if (character != null) {
				character.SetWallsProtection (false, 0);
			}
		}
	}

	/// <summary>
	/// A day lasts 20 turns, or 25 on the first day. maxDayCount keeps that length for the progress
	/// ratio and for the new-day check in DelayedEndOfTurn.
	/// </summary>
	protected void NewDay (bool firstTurn = false) {
		_dayCountdown = 20;
		if (firstTurn) {
			_dayCountdown = (int)(_dayCountdown * 1.25f);
		}
		GenericProgressData.Instance.currentGameSession.maxDayCount = _dayCountdown;
	}

	/// <summary>
	/// Toggles walls on heroes only, then reapplies the current-player highlight without animation.
	/// </summary>
	public void ProtectionWallsToggle () {
		if (_gameover || _turnPending) {
			return;
		}

		foreach (CharacterTile tile in _heroTiles) {
			tile.ToggleWallsProtection ();
		}
		ShowCurrentPlayer (true, false);
	}

	/// <summary>
	/// Tiles with a pending short move; SmallMove drops each one once its own SmallMove call
	/// returns true.
	/// </summary>
	protected List <GridTile> _smallMoveTiles;

	public void AddInSmallMoves (GridTile tile) {
		if (!_smallMoveTiles.Contains (tile)) {
			_smallMoveTiles.Add (tile);
		}
	}

	/// <summary>
	/// Iterates from the end so RemoveAt skips no entries.
	/// </summary>
	protected void SmallMove () {
		int count = _smallMoveTiles.Count;
		while (count-- > 0) {
			GridTile tile = _smallMoveTiles [count];
			if (tile.SmallMove ()) {
				_smallMoveTiles.RemoveAt (count);
			}
		}
	}

	/// <summary>
	/// 15 particles spread over 0.2 of a tile, against 5 over 0.1 of a tile for the light version.
	/// </summary>
	public void TileFireFx (GridTile tile) {
		FxParticles.Fire (tile.GetGlobalAttackPos (), 15, _tileSize * 0.2f);
	}

	public void TileLightFireFx (GridTile tile) {
		FxParticles.Fire (tile.GetGlobalAttackPos (), 5, _tileSize * 0.1f);
	}

	/// <summary>
	/// Tiles with c below 0 are not on the grid yet, for example tiles just created at (-1, -1), so
	/// no wave starts for them.
	/// </summary>
	public void WaveBoom (GridTile tile, float amplitude = 100f) {
		if (tile.c < 0) {
			return;
		}
		new GridTilesWave (this).Start (tile, 0.5f, amplitude);
	}

	/// <summary>
	/// _breathAngle returns to 0 once the 1.5 s breath effect is over.
	/// </summary>
	public void BreathBoom (float ammplitude = 5f) {

		new GridTilesBreathBoom (this).Go (1.5f, ammplitude);
		Futile.instance.StartDelayedCallback (ResetBreathAngle, 1.5f);
	}

	protected void ResetBreathAngle () {
		_breathAngle = 0f;
	}

	/// <summary>
	/// Passes the sine of _breathAngle to every tile; the angle grows by one radian per second of
	/// frame time.
	/// </summary>
	protected void GridBreath () {
		float angle = Mathf.Sin (_breathAngle);
		foreach (GridTile tile in _tiles) {
			if (tile != null) {
				tile.Breath (angle);
			}
		}
		_breathAngle += Time.deltaTime * 1f;
	}

	protected float _breathAngle = 0f;

	/// <summary>
	/// Small moves are stepped before the swipe on every frame.
	/// </summary>
	protected void HandleUpdate () {
		SmallMove ();
		CheckNextSwipingGridTiles ();
	}

	/// <summary>
	/// A tile that hit the end of its move nudges its neighbour in dir at speed 200, if that cell
	/// is on the grid and occupied.
	/// </summary>
	public void LimitReached (GridTile tile, int dir) {
		bool isInDir;
		GridTile neighbour = GetGridTileNeighbour (tile, dir, out isInDir);
		if (isInDir && neighbour != null) {
			Vector2 incDir = DIRECTIONS [dir];
			neighbour.SmallMoveAddSpeed (incDir.x * 200f, incDir.y * 200f);
		}
	}

	/// <summary>
	/// Shows a popup with a contact button for an item beyond the known tiers; ShowLosange is given
	/// EndOfTurnNotFirstTurn, as for the queued achievements.
	/// </summary>
	protected void AchievementUnknownItem (string itemName, FSliceButton.FSliceButtonSignalDelegate contactAction) {
		List <FNode> buttonsColumnB = new List <FNode> ();
		buttonsColumnB.Add (PageGame.GetMenuButton ("Concact us", contactAction));

		List <FNode> textBuildersNodes = new List <FNode> ();

		string text = "<style text-scale='0.66'>Even the old ones don't remember anyone telling about such a powerful " + itemName + ". Tell us the story of your quest and maybe you can help us to forge it for the days to come.</style>";

		_page.ShowLosange ("losange_menu", EndOfTurnNotFirstTurn, 0.5f, new LosangePopup (Futile.screen.width, text, buttonsColumnB, textBuildersNodes, false));
		

	}

	/// <summary>
	/// Only the values 32 and 64 queue a popup, shown before the turn closes; any other value does
	/// nothing.
	/// </summary>
	public void WeaponAchievement (int val) {
		if (val == 32) {
			AddEndOfTurnAction (AchievementWeapon4);
		} else if (val == 64) {
			AddEndOfTurnAction (AchievementWeapon5);
		}
	}

	protected void AchievementWeapon4 () {
		_page.ShowLosange ("losange_weapon4", EndOfTurnNotFirstTurn, 0.5f);
		AchievementSound ();
	}

	protected void AchievementWeapon5 () {
		_page.ShowLosange ("losange_weapon5", EndOfTurnNotFirstTurn, 0.5f);
		AchievementSoundFire ();
	}

	public void AchievementUnknownWeapon () {
		AchievementUnknownItem ("weapon", _page.HandleContactLegendaryWeapon);
		AchievementSoundFire ();
	}


	public void ShieldAchievement (int val) {
		if (val == 32) {
			AddEndOfTurnAction (AchievementShield4);
		} else if (val == 64) {
			AddEndOfTurnAction (AchievementShield5);
		}
	}

	protected void AchievementShield4 () {
		_page.ShowLosange ("losange_shield4", EndOfTurnNotFirstTurn, 0.5f);
		AchievementSound ();
	}

	protected void AchievementShield5 () {
		_page.ShowLosange ("losange_shield5", EndOfTurnNotFirstTurn, 0.5f);
		AchievementSoundFire ();
	}

	public void AchievementUnknownShield () {
		AchievementUnknownItem ("shield", _page.HandleContactLegendaryShield);
		AchievementSoundFire ();
	}

	public void FoodAchievement (int val) {
		if (val == 32) {
			AddEndOfTurnAction (AchievementFood4);
		} else if (val == 64) {
			AddEndOfTurnAction (AchievementFood5);
		}
	}

	protected void AchievementFood4 () {
		_page.ShowLosange ("losange_food4", EndOfTurnNotFirstTurn, 0.5f);
		AchievementSound ();
	}

	protected void AchievementFood5 () {
		_page.ShowLosange ("losange_food5", EndOfTurnNotFirstTurn, 0.5f);
		AchievementSound ();
	}

	public void AchievementUnknownFood () {
		AchievementUnknownItem ("potion", _page.HandleContactLegendaryFood);
		AchievementSound ();
	}

	/// <summary>
	/// Achievement sounds play 0.5 s later; achievement1 is used for tier 5 weapons and shields and
	/// for unknown weapons or shields, achievement0 for the rest.
	/// </summary>
	protected void AchievementSound () {
		Futile.instance.StartDelayedCallback (AchievementSoundDelayed, 0.5f);
	}

	protected void AchievementSoundDelayed () {
		FSoundManager.PlaySound ("achievement0");
	}


	protected void AchievementSoundFire () {
		Futile.instance.StartDelayedCallback (AchievementSoundFireDelayed, 0.5f);
	}

	protected void AchievementSoundFireDelayed () {
		FSoundManager.PlaySound ("achievement1");
	}
}
