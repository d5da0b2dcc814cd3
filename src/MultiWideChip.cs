/*
 * Handles chips that span several slots of one row, with the width set by subclasses. While the
 * chip is dragged, it briefly occupies its end cells so that connections can be found. These are
 * used to draw ghost links, threshold colours and cutout overlays, and the cells are then cleared
 * again. On release the grid snaps the chip into a slot, and FindConnections builds its links and
 * removes any vertical link between the chips directly above and below it.
 * AddOverlappingConnections rebuilds such vertical links across row Y, column by column. Both end
 * cells are used because a source's rightmost slot meets a target's leftmost slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiWideChip : Chip 
{
	protected override void AddOverlappingConnections () 
	{
		// No links are rebuilt once the puzzle is complete.
		if (PuzzleManager.singleton.complete)
			return;
		
		// Both row Y-1 and row Y+1 must exist, because links are made between them across this
		// chip's row.
		if (Y + 1 < Grid.verticalSlots && Y - 1 >= 0) 
		{
			for (int i = 0; i < width; i++) 
			{
				if (!grid.OnMembraneEdge(X + i, Y) && grid.chips[X + i, Y - 1] != null && grid.chips[X + i, Y + 1] != null)
				{
					if (!grid.chips[X + i, Y - 1].unconnectable && !grid.chips[X + i, Y + 1].unconnectable && !grid.chips[X + i, Y - 1].unconnectableVertical && !grid.chips[X + i, Y + 1].unconnectableVertical) 
					{
						// The upper chip (Y+1) must be single-wide or have its rightmost slot in
						// this column. The lower chip (Y-1) must be single-wide or have its
						// leftmost slot here. Example: for this column 4, an upper chip at X=3
						// with width 2 ends at 4, and a lower chip at X=4 starts at 4, so the link
						// runs from upper to lower.
						if (grid.chips[X + i, Y + 1].width == 1 || X + i == grid.chips[X + i, Y + 1].X + grid.chips[X + i, Y + 1].width - 1)
						{
							if (grid.chips[X + i, Y - 1].width == 1 || X + i == grid.chips[X + i, Y - 1].X)
							{
								// When both chips are single-wide the direction is open. A link
								// from lower to upper is tried first, and if CreateConnection
								// returns null the reverse is tried. Each connection is stored on
								// its starting chip.
								if (grid.chips[X + i, Y - 1].width == 1 && grid.chips[X + i, Y + 1].width == 1)
								{
									Connection newConnectionUpDown = grid.CreateConnection (X + i, Y - 1, X + i, Y + 1, true);
									if (newConnectionUpDown != null)
									{
										grid.chips [X + i, Y - 1].connections [grid.chips [X + i, Y + 1]] = newConnectionUpDown;
									}
									else 
									{
										Connection newConnectionDownUp = grid.CreateConnection (X + i, Y + 1, X + i, Y - 1, true);
										if (newConnectionDownUp != null)
											grid.chips [X + i, Y + 1].connections [grid.chips [X + i, Y - 1]] = newConnectionDownUp;
									}
								}
								else
								{
									// With a multi-wide chip involved, the only valid direction is
									// upper to lower, from the right end into the left end.
									grid.chips [X + i, Y + 1].connections [grid.chips [X + i, Y - 1]] = 
										grid.CreateConnection (X + i, Y + 1, X + i, Y - 1);
								}
								// The mirror check below is skipped once this column is handled.
								continue;
							}
						}
						// Mirror case: the lower chip's rightmost slot and the upper chip's
						// leftmost slot are in this column, so the link runs from lower to upper.
						if (X + i == grid.chips[X + i, Y - 1].X + grid.chips[X + i, Y - 1].width - 1 && X + i == grid.chips[X + i, Y + 1].X)
						{
							grid.chips [X + i, Y - 1].connections [grid.chips [X + i, Y + 1]] = 
								grid.CreateConnection (X + i, Y - 1, X + i, Y + 1);
						}
					}
				}
			}
		}
	}

	private void RemoveOverlappingConnections() 
	{		
		// Same row-range rule as AddOverlappingConnections. Edge and width checks are left out
		// here, so any link between the pair is removed.
		if (Y + 1 < Grid.verticalSlots && Y - 1 >= 0) 
		{
			for (int i = 0; i < width; i++) 
			{
				bool removedConnection = false;

				if (grid.chips[X + i, Y - 1] != null && grid.chips[X + i, Y + 1] != null)
				{
					if (!grid.chips[X + i, Y - 1].unconnectable && !grid.chips[X + i, Y + 1].unconnectable && !grid.chips[X + i, Y - 1].unconnectableVertical && !grid.chips[X + i, Y + 1].unconnectableVertical)
					{
						Connection conn;

						// Lower-to-upper link: both adjacency lists are cleared and the Connection
						// stored on the lower chip goes back to the pool.
						if (grid.chips[X + i, Y - 1].connectedTo.Contains(grid.chips[X + i, Y + 1]))
						{
							grid.chips [X + i, Y - 1].connectedTo.Remove (grid.chips [X + i, Y + 1]);
							grid.chips [X + i, Y + 1].connectedFrom.Remove (grid.chips [X + i, Y - 1]);

							if (grid.chips [X + i, Y - 1].connections.TryGetValue (grid.chips [X + i, Y + 1], out conn))
							{
								grid.chips [X + i, Y - 1].connections.Remove (grid.chips [X + i, Y + 1]);
								ChipSpawner.singleton.connectionPool.ReturnObjectToPool (conn.gameObject);
							}

							removedConnection = true;
						}
						// Upper-to-lower link, with the Connection stored on the upper chip.
						if (grid.chips[X + i, Y - 1].connectedFrom.Contains(grid.chips[X + i, Y + 1]))
						{
							grid.chips [X + i, Y - 1].connectedFrom.Remove (grid.chips [X + i, Y + 1]);
							grid.chips [X + i, Y + 1].connectedTo.Remove (grid.chips [X + i, Y - 1]);

							if (grid.chips [X + i, Y + 1].connections.TryGetValue (grid.chips [X + i, Y - 1], out conn))
							{
								grid.chips [X + i, Y + 1].connections.Remove (grid.chips [X + i, Y - 1]);
								ChipSpawner.singleton.connectionPool.ReturnObjectToPool (conn.gameObject);
							}

							removedConnection = true;
						}
						// With no known direction, either chip may hold the Connection, so both
						// dictionaries are checked.
						if (grid.chips[X + i, Y - 1].connectedUnknown.Contains(grid.chips[X + i, Y + 1]))
						{
							grid.chips [X + i, Y - 1].connectedUnknown.Remove (grid.chips [X + i, Y + 1]);
							grid.chips [X + i, Y + 1].connectedUnknown.Remove (grid.chips [X + i, Y - 1]);
							if (grid.chips [X + i, Y + 1].connections.TryGetValue (grid.chips [X + i, Y - 1], out conn))
							{
								grid.chips [X + i, Y + 1].connections.Remove (grid.chips [X + i, Y - 1]);
								ChipSpawner.singleton.connectionPool.ReturnObjectToPool (conn.gameObject);
							}
							if (grid.chips [X + i, Y - 1].connections.TryGetValue (grid.chips [X + i, Y + 1], out conn))
							{
								grid.chips [X + i, Y - 1].connections.Remove (grid.chips [X + i, Y + 1]);
								ChipSpawner.singleton.connectionPool.ReturnObjectToPool (conn.gameObject);
							}
							removedConnection = true;
						}
						// The grid is notified and both chips' thresholds are recomputed only for
						// columns where something was removed.
						if (removedConnection)
						{
							Grid.singleton.GridDidChange ();
							grid.chips [X + i, Y - 1].UpdateThreshold ();
							grid.chips [X + i, Y + 1].UpdateThreshold ();
						}
					}
				}
			}
		}
	}

	public override TouchableObject touchHold(Vector2 inputPos)
	{
		// Unmovable chips skip the preview and fall through to the base handler.
		if (!unMovable) 
		{
			// The preview runs only while the first and last contact points both lie over the
			// board in x and y. Z is pinned to the board collider's centre so that the chip's
			// depth is ignored.
			if (grid.thisCollider.bounds.Contains (new Vector3 (contactPoints [0].transform.position.x, contactPoints [0].transform.position.y, grid.thisCollider.bounds.center.z))) 
			{
				if (grid.thisCollider.bounds.Contains (new Vector3 (contactPoints [width - 1].transform.position.x, contactPoints [width - 1].transform.position.y, grid.thisCollider.bounds.center.z))) 
				{
					// The previous frame's overlays and connections are cleared before this
					// frame's preview is rebuilt.
					ShowDragOverlays (false);
					DestroyConnections ();

					Vector3 pos = Camera.main.ScreenToWorldPoint (new Vector3 (inputPos.x, inputPos.y, transform.position.z));

					// Picks the contact point nearest the pointer. Its index lets the grid align
					// the chip from that point, for example from contact 2 of 4.
					GameObject closestContactPoint = contactPoints [0];
					int closestContactPointIndex = 0;

					for (int i = 1; i < width; i++) 
					{
						if (Vector3.Distance (pos, closestContactPoint.transform.position) > Vector3.Distance (pos, contactPoints [i].transform.position)) 
						{
							closestContactPointIndex = i;
							closestContactPoint = contactPoints [i];
						}
					}

					// Every cell still holding this chip is cleared first, so the slot search does
					// not see the chip's own old position.
					for (int i = 0; i < Grid.horizontalSlots; i++) 
					{
						for (int j = 0; j < Grid.verticalSlots; j++) 
						{
							if (grid.chips [i, j] == this) 
							{
								grid.chips [i, j] = null;
							}
						}
					}

					this.slot = grid.FindNearestSlot (this, closestContactPoint, closestContactPointIndex);

					if (slot == null) 
					{
						DestroyConnections ();
						ChangeThresholdColors ();
						ShowDragOverlays (false);
						return base.touchHold (inputPos);
					}

					// The slot has just been assigned, so X and Y are read from the new position.
					// These locals shadow the properties.
					int X = this.X;
					int Y = this.Y;	

					List<Vector2> connList = new List<Vector2> ();

					// Only the two end cells are filled, which is enough for FindAllConnections to
					// see the chip from both sides. They are cleared again below.
					grid.chips [X, Y] = this;
					grid.chips [X + width - 1, Y] = this;

					grid.FindAllConnections (X, Y, width);

					// connList collects neighbour positions that already link to this chip: each
					// target at its own X (its left end) and each source at its rightmost slot.
					// Cutout overlays are not drawn at these positions.
					for (int i = 0; i < connectedTo.Count; i++) 
					{
						connList.Add (new Vector2 (connectedTo [i].X, connectedTo [i].Y));
					}

					// Outgoing links are held by this chip and incoming ones by each source, so
					// ghost connections are set from both dictionaries.
					foreach (Connection c in connections.Values) 
					{
						if (c.connectedFrom == this)
							SetGhostConnection (c, this);
					}

					for (int i = 0; i < connectedFrom.Count; i++) 
					{
						connList.Add (new Vector2 (connectedFrom [i].X + connectedFrom [i].width - 1, connectedFrom [i].Y));

						foreach (Chip c in connectedFrom[i].connections.Keys) 
						{
							if (c == this) 
							{
								SetGhostConnection (connectedFrom [i].connections [c], connectedFrom [i]);
							}
						}

						// Adds the sent threshold of each source that is at threshold so the
						// preview colours reflect the would-be sum. The sum is reset to 0 right
						// after, because nothing is committed.
						if (connectedFrom[i].atThreshold)
							currentThresholdValue += connectedFrom[i].thresholdToSend;
					}

					ChangeThresholdColors ();
					currentThresholdValue = 0;

					grid.chips [X, Y] = null;
					grid.chips [X + width - 1, Y] = null;

					// Clearing the slot keeps the preview from counting as a placement.
					slot = null;

					// Moves to the rightmost column, which AddDragOverlays expects on entry.
					X += width - 1;

					AddDragOverlays (X, Y, connList);
				}
				else 
				{
					// Only the first contact point is over the board, so the preview is cleared.
					DestroyConnections () ;
					ChangeThresholdColors ();
					ShowDragOverlays (false);
				}
			}
			else 
			{
				// The first contact point is off the board, so the preview is cleared.
				DestroyConnections ();
				ChangeThresholdColors ();
				ShowDragOverlays (false);
			}
		}

		return base.touchHold (inputPos);
	}

	/// <summary>
	/// slotX is the rightmost slot on entry. Right-side overlays go first, then slotX is moved back
	/// to the leftmost slot for left-side ones. The bounds are the board size used here.
	/// </summary>
	private void AddDragOverlays (int slotX, int slotY, List<Vector2> connList) 
	{
		if (slotY >= 0 && slotX >= 0 && slotY < Grid.verticalSlots && slotX < Grid.horizontalSlots)
		{
			// Diagonal cutouts are drawn only where no connected chip already sits, and only
			// inside the board.
			if (slotX + 1 < Grid.horizontalSlots && slotY + 1 < Grid.verticalSlots && !connList.Contains (new Vector2 (slotX + 1, slotY + 1)))
			{
				GetCutoutOverlay (OverlayPositions.rightDiagUp).transform.position = grid.slots [slotX + 1, slotY + 1];
			}
			if (slotX + 1 < Grid.horizontalSlots && slotY - 1 >= 0 && !connList.Contains (new Vector2 (slotX + 1, slotY - 1)))
			{
				GetCutoutOverlay (OverlayPositions.rightDiagDown).transform.position = grid.slots [slotX + 1, slotY - 1];
			}

			// The one- and two-slot horizontal cutouts appear as a pair only when neither slot
			// holds a connected chip. Each is then drawn only if it is in bounds.
			if (!connList.Contains (new Vector2 (slotX + 2, slotY)) && !connList.Contains (new Vector2 (slotX + 1, slotY)))
			{
				if (slotX + 2 < Grid.horizontalSlots)
				{
					GetCutoutOverlay (OverlayPositions.right2).transform.position = grid.slots [slotX + 2, slotY];
				}
				if (slotX + 1 < Grid.horizontalSlots)
				{
					GetCutoutOverlay (OverlayPositions.right1).transform.position = grid.slots [slotX + 1, slotY];
				}
			}
			// The vertical pairs are checked above and below the rightmost column here, and again
			// for the leftmost column below.
			if (!connList.Contains (new Vector2 (slotX, slotY + 1)) && !connList.Contains (new Vector2 (slotX, slotY + 2)))
			{
				if (slotY + 1 < Grid.verticalSlots)
				{
					GetCutoutOverlay (OverlayPositions.upRight1).transform.position = grid.slots [slotX, slotY + 1];
				}
				if (slotY + 2 < Grid.verticalSlots)
				{
					GetCutoutOverlay (OverlayPositions.upRight2).transform.position = grid.slots [slotX, slotY + 2];
				}
			}
			if (!connList.Contains (new Vector2 (slotX, slotY - 1)) && !connList.Contains (new Vector2 (slotX, slotY - 2)))
			{
				if (slotY - 1 >= 0)
				{
					GetCutoutOverlay (OverlayPositions.downRight1).transform.position = grid.slots [slotX, slotY - 1];
				}
				if (slotY - 2 >= 0)
				{
					GetCutoutOverlay (OverlayPositions.downRight2).transform.position = grid.slots [slotX, slotY - 2];
				}
			}

			// Example: width 4 with rightmost slot 7 moves to leftmost slot 4.
			slotX -= width - 1;

			if (slotX - 1 >= 0 && slotY + 1 < Grid.verticalSlots && !connList.Contains (new Vector2 (slotX - 1, slotY + 1)))
			{
				GetCutoutOverlay (OverlayPositions.leftDiagUp).transform.position = grid.slots [slotX - 1, slotY + 1];
			}
			if (slotX - 1 >= 0 && slotY - 1 >= 0 && !connList.Contains (new Vector2 (slotX - 1, slotY - 1)))
			{
				GetCutoutOverlay (OverlayPositions.leftDiagDown).transform.position = grid.slots [slotX - 1, slotY - 1];
			}

			if (!connList.Contains (new Vector2 (slotX - 2, slotY)) && !connList.Contains (new Vector2 (slotX - 1, slotY)))
			{
				if (slotX - 2 >= 0)
				{
					GetCutoutOverlay (OverlayPositions.left2).transform.position = grid.slots [slotX - 2, slotY];
				}
				if (slotX - 1 >= 0)
				{
					GetCutoutOverlay (OverlayPositions.left1).transform.position = grid.slots [slotX - 1, slotY];
				}
			}

			if (!connList.Contains (new Vector2 (slotX, slotY + 1)) && !connList.Contains (new Vector2 (slotX, slotY + 2)))
			{
				if (slotY + 1 < Grid.verticalSlots)
				{
					GetCutoutOverlay (OverlayPositions.upLeft1).transform.position = grid.slots [slotX, slotY + 1];
				}
				if (slotY + 2 < Grid.verticalSlots)
				{
					GetCutoutOverlay (OverlayPositions.upLeft2).transform.position = grid.slots [slotX, slotY + 2];
				}
			}
			if (!connList.Contains (new Vector2 (slotX, slotY - 1)) && !connList.Contains (new Vector2 (slotX, slotY - 2)))
			{
				if (slotY - 1 >= 0)
				{
					GetCutoutOverlay (OverlayPositions.downLeft1).transform.position = grid.slots [slotX, slotY - 1];
				}
				if (slotY - 2 >= 0)
				{
					GetCutoutOverlay (OverlayPositions.downLeft2).transform.position = grid.slots [slotX, slotY - 2];
				}
			}
		}
	}

	public override void AddNotConnectedOverlays ()
	{
		int slotX = X;
		int slotY = Y;

		//don't check missing connections if this chip is, or should be, inactive
		if (!playsNotes || PuzzleManager.singleton.loopEditMode || PuzzleManager.singleton.loadedLevel.data.GetGoalData(slotX, slotY) != GoalDataComparisonInt())
			return;

		// Only sources are recorded, because the arrows mark missing inputs around the leftmost
		// column: to the left, on the left diagonals, and above and below.
		List<Vector2> connList = new List<Vector2> ();

		for (int i = 0; i < connectedFrom.Count; i++) 
		{
			connList.Add (new Vector2 (connectedFrom [i].X + connectedFrom [i].width - 1, connectedFrom [i].Y));
		}

		// Arrows are drawn only when the chip's own position is on the board.
		if (slotY >= 0 && slotX >= 0 && slotY < Grid.verticalSlots && slotX < Grid.horizontalSlots)
		{			
			if (slotX - 1 >= 0 && slotY + 1 < Grid.verticalSlots && !connList.Contains (new Vector2 (slotX - 1, slotY + 1)))
			{
				GetArrowOverlay (OverlayPositions.leftDiagUp).transform.position = grid.slots [slotX - 1, slotY + 1];
			}
			if (slotX - 1 >= 0 && slotY - 1 >= 0 && !connList.Contains (new Vector2 (slotX - 1, slotY - 1)))
			{
				GetArrowOverlay (OverlayPositions.leftDiagDown).transform.position = grid.slots [slotX - 1, slotY - 1];
			}

			if (!connList.Contains (new Vector2 (slotX - 2, slotY)) && !connList.Contains (new Vector2 (slotX - 1, slotY)))
			{
				if (slotX - 2 >= 0)
				{
					GetArrowOverlay (OverlayPositions.left2).transform.position = grid.slots [slotX - 2, slotY];
				}
				if (slotX - 1 >= 0)
				{
					GetArrowOverlay (OverlayPositions.left1).transform.position = grid.slots [slotX - 1, slotY];
				}
			}

			if (!connList.Contains (new Vector2 (slotX, slotY + 1)) && !connList.Contains (new Vector2 (slotX, slotY + 2)))
			{
				if (slotY + 1 < Grid.verticalSlots)
				{
					GetArrowOverlay (OverlayPositions.upLeft1).transform.position = grid.slots [slotX, slotY + 1];
				}
				if (slotY + 2 < Grid.verticalSlots)
				{
					GetArrowOverlay (OverlayPositions.upLeft2).transform.position = grid.slots [slotX, slotY + 2];
				}
			}
			if (!connList.Contains (new Vector2 (slotX, slotY - 1)) && !connList.Contains (new Vector2 (slotX, slotY - 2)))
			{
				if (slotY - 1 >= 0)
				{
					GetArrowOverlay (OverlayPositions.downLeft1).transform.position = grid.slots [slotX, slotY - 1];
				}
				if (slotY - 2 >= 0)
				{
					GetArrowOverlay (OverlayPositions.downLeft2).transform.position = grid.slots [slotX, slotY - 2];
				}
			}
		}
	}

	protected override void InitOverlays()
	{
		// Builds the sixteen positions AddDragOverlays can use before the base initialisation
		// runs.
		dragOverlays = new List<OverlayPositions> ();

		dragOverlays.Add (OverlayPositions.upLeft1);
		dragOverlays.Add (OverlayPositions.upLeft2);
		dragOverlays.Add (OverlayPositions.downLeft1);
		dragOverlays.Add (OverlayPositions.downLeft2);

		dragOverlays.Add (OverlayPositions.upRight1);
		dragOverlays.Add (OverlayPositions.upRight2);
		dragOverlays.Add (OverlayPositions.downRight1);
		dragOverlays.Add (OverlayPositions.downRight2);

		dragOverlays.Add (OverlayPositions.left1);
		dragOverlays.Add (OverlayPositions.left2);
		dragOverlays.Add (OverlayPositions.right1);
		dragOverlays.Add (OverlayPositions.right2);

		dragOverlays.Add (OverlayPositions.leftDiagUp);
		dragOverlays.Add (OverlayPositions.leftDiagDown);
		dragOverlays.Add (OverlayPositions.rightDiagUp);
		dragOverlays.Add (OverlayPositions.rightDiagDown);

		base.InitOverlays ();
	}

	public override TouchableObject touchRelease(Vector2 inputPos) 
	{
		if (!unMovable) 
		{
			// A release always ends the preview: overlays are returned, ghost connections dropped
			// and dragging stopped.
			ReturnOverlays ();

			DestroyConnections ();

			dragging = false;

			// A chip dropped off the board goes to the pool. The tray gets a fresh chip of this
			// type only if it has none and this chip was not preplaced.
			if (!thisCollider.bounds.Intersects (grid.thisCollider.bounds)) 
			{
				ReturnToPool ();

				if (!ChipSpawner.singleton.TrayContainsChipType (chipType) && !prePlaced) 
				{
					ChipSpawner.singleton.SpawnNewChipInTray (chipType, PuzzleManager.singleton.score);
				}
			} 
			else 
			{
				bool returnToTray = false;

				// The chip is the tray's current chip of its type, so this release is its first
				// placement from the tray.
				if (ChipSpawner.singleton.trayChips.ContainsKey (chipType) && ChipSpawner.singleton.trayChips [chipType] == this) 
				{
					returnToTray = true;
				}

				Vector3 inputVector = Camera.main.ScreenToWorldPoint (new Vector3 (inputPos.x, inputPos.y, transform.position.z));

				GameObject closestContactPoint = contactPoints [0];
				int closestContactPointIndex = 0;

				for (int i = 1; i < width; i++) 
				{
					if (Vector3.Distance (inputVector, closestContactPoint.transform.position) > Vector3.Distance (inputVector, contactPoints [i].transform.position)) 
					{
						closestContactPointIndex = i;
						closestContactPoint = contactPoints [i];
					}
				}

				// The offset from the pivot to the first contact point is kept so the chip lands
				// with the same alignment after snapping.
				Vector3 contactPointDifference = transform.position - contactPoints [0].transform.position;

				Vector3? slotVector = grid.FindNearestSlotAndAddToGrid (this, closestContactPoint, closestContactPointIndex);

				// The grid call can deactivate the chip, and if so nothing else is done here.
				if (!gameObject.activeSelf)
				{
					return base.touchRelease (inputPos);
				}

				// No free slot: a tray chip goes back to the tray and any other chip goes to the
				// pool.
				if (slotVector == null) 
				{
					if (!returnToTray)
					{
						ReturnToPool ();
					}
					else 
					{
						ChipSpawner.singleton.ReturnChipToTray (this);
					}
					return base.touchRelease (inputPos);
				}

				transform.parent = grid.transform;

				TransformTo (slotVector.Value + contactPointDifference);

				// Only a first placement from the tray notifies the spawner, the grid and the
				// chip, and subscribes to PuzzleComplete.
				if (returnToTray)
				{
					ChipSpawner.singleton.ChipPlacedFromTray (this);
					Grid.ChipPlacedFromTray (chipType);
					this.ChipPlacedFromTray ();
					Grid.PuzzleComplete += PuzzleComplete;
				}

				FindConnections ();

				// Arrows for missing inputs are shown only when the placed chip has not reached
				// its threshold.
				if (!atThreshold)
				{
					AddNotConnectedOverlays ();
				}
			}

			return base.touchRelease(inputPos);
		}

		// Unmovable chips return null and never reach the base release handler.
		return null;
	}

	public override void FindConnections (bool __preplaced = false)
	{
		// The order matters. The grid first finds links across the full width. Vertical links
		// passing over this chip are then removed. After the base search, the grid registers the
		// chip.
		grid.FindAllConnections (X, Y, width);

		RemoveOverlappingConnections ();

		base.FindConnections (__preplaced);

		grid.AddChip(__preplaced);
	}
}
