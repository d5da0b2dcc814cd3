/*
 * Handles a chip one slot wide on the puzzle grid: the connections its neighbours may form across
 * it, the overlays shown while it is dragged or left unconnected, and its placement on release.
 * While a drag is in progress, touchHold takes the chip out of grid.chips and places it for a
 * moment at the nearest free slot. There it computes connections and threshold colours and
 * collects the slots it links with. It then removes the chip again and draws cutout overlays
 * around that slot. On release, touchRelease discards the chip, returns it to the tray, or snaps
 * it into a slot and calls FindConnections, which lets the grid build connections before the base
 * class and grid.AddChip run.
 */
using System.Collections.Generic;
using UnityEngine;

public class SingleWideChip : Chip {

    public SpriteRenderer chipArrows;

    /// <summary>
    /// Links this chip's two neighbours with a connection that passes over this chip. The left
    /// neighbour gets a connection keyed by the right neighbour. On the vertical axis the link
    /// depends on how the neighbours at Y-1 and Y+1 line up. If both are one wide, it tries Y-1 to
    /// Y+1 first. If they differ in width, it picks a direction from which neighbour starts or ends
    /// at X. If neither alignment test passes, the Y-1 chip still links to the Y+1 chip when it
    /// ends at X and the Y+1 chip starts at X.
    /// </summary>
    protected override void AddOverlappingConnections() {
        // Nothing is added once the puzzle is complete or while this chip sits on a membrane edge.
        if (MonoBehaviorSingleton<PuzzleManager>.singleton.complete || grid.OnMembraneEdge(X, Y)) {
            return;
        }
        //Check single left/right
        if (X + 1 < Grid.horizontalSlots && X - 1 >= 0 &&
            grid.chips[X - 1, Y] != null && grid.chips[X + 1, Y] != null && 
            !grid.chips[X-1, Y].unconnectable && !grid.chips[X+1, Y].unconnectable &&
            !grid.chips[X - 1, Y].unconnectableHorizontal && !grid.chips[X + 1, Y].unconnectableHorizontal) {
            // The short-circuit bounds checks run before any array access, so a chip at X=0 or in
            // the last column never reads outside grid.chips. Example: a chip at X=3 links the
            // chip at 2 to the chip at 4.
            grid.chips[X - 1, Y].connections[grid.chips[X + 1, Y]] = grid.CreateConnection(X - 1, Y, X + 1, Y, false);
        }

        //Check vertical
        if (Y + 1 < Grid.verticalSlots && Y - 1 >= 0 &&
            grid.chips[X, Y - 1] != null && grid.chips[X, Y + 1] != null &&
            !grid.chips[X, Y - 1].unconnectable && !grid.chips[X, Y + 1].unconnectable &&
            !grid.chips[X, Y - 1].unconnectableVertical &&!grid.chips[X, Y + 1].unconnectableVertical) {
            // A neighbour covers every cell of its width, so its X can differ from this X. The
            // test requires two things. The Y+1 chip must be one wide or end at X, meaning its X +
            // width - 1 equals X. The Y-1 chip must be one wide or start at X. Example: with this
            // chip at X=5, a two-wide Y+1 chip at X=4 ends at 4+2-1=5, so it passes.
            if ((grid.chips[X, Y + 1].width == 1 || X == grid.chips[X, Y + 1].X + grid.chips[X, Y + 1].width - 1) &&
                (grid.chips[X, Y - 1].width == 1 || X == grid.chips[X, Y - 1].X)) {
                // If vertical neighbors are aligned like so:
                //    | |
                //      |    (aligned right)
                // or
                //    | |
                // |      |  (aligned left)
                // then we can make a connection between the vertical neighbors, skipping over this chip.
                // Otherwise, this chip is blocking the possible connection so we do not create the overlaps.
                
                // If the vertical neighbors are different sizes - one is 2 wide and one is 1 wide
                // We need to make a connection that is going in the correct direction.
                if (grid.chips[X, Y + 1].width == 1 && grid.chips[X, Y - 1].width == 1)
                {
                // If the sizes are the same no alignment needs to be taken into account
                    Connection connection = grid.CreateConnection(X, Y - 1, X, Y + 1, true);
                    // CreateConnection can return null for the first direction. In that case the
                    // reverse direction is tried, and the result is stored on whichever chip is
                    // its source.
                    if (connection != null) {
                        grid.chips[X, Y - 1].connections[grid.chips[X, Y + 1]] = connection;
                    } else {
                        // If both directions return null, no overlapping vertical connection is
                        // stored.
                        Connection connection2 = grid.CreateConnection(X, Y + 1, X, Y - 1, true);
                        if (connection2 != null) {
                            grid.chips[X, Y + 1].connections[grid.chips[X, Y - 1]] = connection2;
                        }
                    }
                //if one chip is aligned and the other one is not
                }
                else if (X == grid.chips[X, Y - 1].X || X == grid.chips[X, Y + 1].X + grid.chips[X, Y + 1].width - 1)
                {
                    // Chips are different sizes and we need to make a connection that is going in the upward direction
                    grid.chips[X, Y + 1].connections[grid.chips[X, Y - 1]] = grid.CreateConnection(X, Y + 1, X, Y - 1, false);
                }
                else if (X == grid.chips[X, Y + 1].X || X == grid.chips[X, Y - 1].X + grid.chips[X, Y - 1].width - 1)
                {
                    //we need to make a connection that is going in the downward direction
                    grid.chips[X, Y - 1].connections[grid.chips[X, Y + 1]] = grid.CreateConnection(X, Y - 1, X, Y + 1, false);
                }
            } else if(X == grid.chips[X, Y - 1].X + grid.chips[X, Y - 1].width - 1 && X == grid.chips[X, Y + 1].X) {
                // If the vertical neighbors are aligned right:
                // |   |
                //     |
                //     
                // Then create a connection from Chip1 (top chip) to Chip2 (bottom chip).
            grid.chips[X, Y - 1].connections[grid.chips[X, Y + 1]] = grid.CreateConnection(X, Y - 1, X, Y + 1, false);
                
            }
        }
    }

    /// <summary>
    /// Previews, on each hold update, where the dragged chip would snap and which links it would
    /// make, without leaving it in the grid.
    /// </summary>
    public override TouchableObject touchHold(Vector2 inputPos) {
        // Unmovable chips skip the preview and only run the base handling.
        if (unMovable) {
            return base.touchHold(inputPos);
        }
        // The chip's position is projected onto the grid collider's depth before the bounds test.
        // Outside the grid, the else branch drops connections, resets colours and hides overlays.
        if (grid.thisCollider.bounds.Contains(new Vector3(transform.position.x, transform.position.y, grid.thisCollider.bounds.center.z))) {

            ShowDragOverlays(false);
            // Links from the previous preview slot are destroyed first so they do not linger into
            // the new one.
            DestroyConnections();

            // Remove from grid so it does not connect to anything that we will
            // soon be overlapping.
            for (int i = 0; i < Grid.horizontalSlots; i++) {
                for (int j = 0; j < Grid.verticalSlots; j++) {
                    if (grid.chips[i, j] == this) {
                        grid.chips[i, j] = null;
                    }
                }
            }

            // X and Y are read only after FindNearestSlot has set slot, and those coordinates
            // become the temporary placement.
            slot = grid.FindNearestSlot(this, null, 0);
            // With no free slot the preview is abandoned and the chip keeps no connections.
            if (!slot.HasValue) {
                // Could not find slot, reset chips
                DestroyConnections();
                ChangeThresholdColors();

                ShowDragOverlays(false);
                return base.touchHold(inputPos);
            }

            int targetX = X;
            int targetY = Y;

            //Add the connection overlays back
            List<Vector2> chipList = new List<Vector2>();

            // The cell must be empty. An occupied cell counts as an invalid place, and only
            // connections and colours are reset.
            if (grid.chips[targetX, targetY] == null) {
                // Place at newly calculated position
                grid.chips[targetX, targetY] = this;
                // Draw Connections
                grid.FindAllConnections(targetX, targetY, width);

                // This sums thresholdToSend from each incoming chip that is at threshold. Example:
                // two such inputs each sending 1 against a thresholdGoal of 2 give 2 >= 2. That
                // sets _atThreshold while the ConnectToUnknownChip calls below run, and both
                // values are then cleared.
                for (int i = 0; i < connectedFrom.Count; i++) {
                    if (connectedFrom[i].atThreshold) {
                        currentThresholdValue += connectedFrom[i].thresholdToSend;
                    }
                }
                if (currentThresholdValue >= thresholdGoal) {
                    // Ok to be at threshold
                    _atThreshold = true;
                }
                for (int i = 0; i < connectedUnknown.Count; i++) {
                    connectedUnknown[i].ConnectToUnknownChip();
                }
                // For threshold coloring
                currentThresholdValue = 0;
                _atThreshold = false;
                
                // chipList records the slots this chip links with. For an outgoing chip that is
                // its X,Y. For an incoming chip it is its last column, so a two-wide source at X=2
                // records column 3.
                for (int i = 0; i < connectedTo.Count; i++) {
                    chipList.Add(new Vector2(connectedTo[i].X, connectedTo[i].Y));
                }
                // Only connections stored on this chip with this chip as their source get a ghost
                // here. Incoming ones are stored on the other chip.
                foreach (Connection connection in connections.Values) {
                    // This chip is connected from
                    if (connection.connectedFrom == this) {
                        SetGhostConnection(connection, this);
                    }
                }
                // An incoming connection lives in the source chip's dictionary, keyed by this
                // chip, so the ghost is looked up there.
                for (int i = 0; i < connectedFrom.Count; i++) {
                    chipList.Add(new Vector2(connectedFrom[i].X + connectedFrom[i].width - 1, connectedFrom[i].Y));
                    // Add the ghost position for the chip if the chip is connected to this chip at its current position
                    foreach (Chip chip in connectedFrom[i].connections.Keys) {
                        if (chip == this) {
                            SetGhostConnection(connectedFrom[i].connections[chip], connectedFrom[i]);
                        }
                    }
                    // Incoming threshold is summed again so ChangeThresholdColors colours the grid
                    // for this preview. It is reset right after.
                    if (connectedFrom[i].atThreshold) {
                        currentThresholdValue += connectedFrom[i].thresholdToSend;
                    }
                }
                // Reset threshold colors in grid
                ChangeThresholdColors();
                
                // For threshold color
                currentThresholdValue = 0;
                _atThreshold = false;

                // Clear from the grid so our threshold calculations aren't skewed
                grid.chips[targetX,targetY] = null;

                // clear current slot
                slot = null;

                // The overlays use the preview coordinates even though the chip has been taken out
                // of grid.chips and slot is null, so nothing is committed until touchRelease.
                AddDragOverlays(targetX, targetY, chipList);
            } else {
                // Invalid place, reset connections
                DestroyConnections();
                ChangeThresholdColors();
            }
            return base.touchHold(inputPos);
        } else {
            DestroyConnections();
            ChangeThresholdColors();

            ShowDragOverlays(false);
        }
        return base.touchHold(inputPos);
    }

    /// <summary>
    /// Places cutout overlays on the cells around a candidate slot where a connection could form,
    /// skipping cells listed in connList. Right and right-diagonal cells are checked for every
    /// chip. Other chips add left, left-diagonal and bothUp/bothDown cells, while ChipTypes.S chips
    /// use up/down cells instead. Each cell is bounds-checked before grid.slots is indexed.
    /// </summary>
    private void AddDragOverlays(int slotX, int slotY, List<Vector2> connList)
    {
        // A slot outside the grid draws no overlays at all.
        if (slotY < Grid.verticalSlots && slotX < Grid.horizontalSlots && slotY >= 0 && slotX >= 0)
        {
            if (slotX + 1 < Grid.horizontalSlots && slotY + 1 < Grid.verticalSlots)
            {
                //checking/add right diag up
                if (!connList.Contains(new Vector2(slotX + 1, slotY + 1)))
                {
                        GetCutoutOverlay(OverlayPositions.rightDiagUp).transform.position = grid.slots[slotX+1, slotY+1];
                }
            }

            if (slotX + 1 < Grid.horizontalSlots && slotY - 1 >= 0)
            {
                //checking/add right diag down
                if (!connList.Contains(new Vector2(slotX + 1, slotY - 1)))
                {
                    GetCutoutOverlay(OverlayPositions.rightDiagDown).transform.position = grid.slots[slotX + 1, slotY - 1];
                }
            }
            // A straight pair is shown only when neither the adjacent nor the two-away cell is in
            // connList. Each half is then bounds-checked on its own, so at slotX = horizontalSlots
            // - 2 only right1 appears.
            if (!connList.Contains(new Vector2(slotX + 2, slotY)) && !connList.Contains(new Vector2(slotX + 1, slotY)))
            {
                if(slotX + 2 < Grid.horizontalSlots)
                {
                    GetCutoutOverlay(OverlayPositions.right2).transform.position = grid.slots[slotX+2, slotY];
                }
                if(slotX + 1 < Grid.horizontalSlots)
                {
                    GetCutoutOverlay(OverlayPositions.right1).transform.position = grid.slots[slotX+1, slotY];
                }


            }

            // Only non-stimulus chips get left-side and left-diagonal cutouts. Their vertical
            // cells use the bothUp/bothDown overlays.
            if (chipType != ChipTypes.S)
            {
                if (!connList.Contains(new Vector2(slotX, slotY + 2)) && !connList.Contains(new Vector2(slotX, slotY + 1)))
                {

                    if(slotY + 2 < Grid.verticalSlots)
                    {
                        GetCutoutOverlay(OverlayPositions.bothUp2).transform.position = grid.slots[slotX, slotY + 2];
                    }
                    if (slotY + 1 < Grid.verticalSlots)
                    {
                        GetCutoutOverlay(OverlayPositions.bothUp1).transform.position = grid.slots[slotX, slotY + 1];
                    }


                }

                if (!connList.Contains(new Vector2(slotX, slotY - 2)) && !connList.Contains(new Vector2(slotX, slotY - 1)))
                {
                    if (slotY - 2 >= 0)
                    {
                        GetCutoutOverlay(OverlayPositions.bothDown2).transform.position = grid.slots[slotX, slotY - 2];
                    }
                    if (slotY - 1 >= 0)
                    {
                        GetCutoutOverlay(OverlayPositions.bothDown1).transform.position = grid.slots[slotX, slotY - 1];
                    }


                }

                if (slotX - 1 >= 0 && slotY + 1 < Grid.verticalSlots)
                {
                    // checking/add left diag up
                    if (!connList.Contains(new Vector2(slotX - 1, slotY + 1)))
                    {
                        GetCutoutOverlay(OverlayPositions.leftDiagUp).transform.position = grid.slots[slotX - 1, slotY + 1];
                    }
                }

                if (slotX - 1 >= 0 && slotY - 1 >= 0)
                {
                    // checking/add left diag down
                    if (!connList.Contains(new Vector2(slotX - 1, slotY - 1)))
                    {
                        GetCutoutOverlay(OverlayPositions.leftDiagDown).transform.position = grid.slots[slotX - 1, slotY - 1];
                    }
                }

                if (!connList.Contains(new Vector2(slotX - 2, slotY)) && !connList.Contains(new Vector2(slotX - 1, slotY)))
                {
                    if(slotX - 2 >= 0)
                    {
                        GetCutoutOverlay(OverlayPositions.left2).transform.position = grid.slots[slotX - 2, slotY];
                    }
                    if (slotX - 1 >= 0)
                    {
                        GetCutoutOverlay(OverlayPositions.left1).transform.position = grid.slots[slotX - 1, slotY];
                    }

                }
            } else
            {
                if (!connList.Contains(new Vector2(slotX, slotY + 2)) && !connList.Contains(new Vector2(slotX, slotY + 1)))
                {

                    if (slotY + 2 < Grid.verticalSlots)
                    {
                        GetCutoutOverlay(OverlayPositions.up2).transform.position = grid.slots[slotX, slotY + 2];
                    }
                    if (slotY + 1 < Grid.verticalSlots)
                    {
                        GetCutoutOverlay(OverlayPositions.up1).transform.position = grid.slots[slotX, slotY + 1];
                    }


                }

                if (!connList.Contains(new Vector2(slotX, slotY - 2)) && !connList.Contains(new Vector2(slotX, slotY - 1)))
                {
                    if (slotY - 2 >= 0)
                    {
                        GetCutoutOverlay(OverlayPositions.down2).transform.position = grid.slots[slotX, slotY - 2];
                    }
                    if (slotY - 1 >= 0)
                    {
                        GetCutoutOverlay(OverlayPositions.down1).transform.position = grid.slots[slotX, slotY - 1];
                    }


                }
            }
        }
    }

    /// <summary>
    /// Shows arrow overlays on the cells from which an incoming connection could reach this chip.
    /// Cells to its left get arrows, as do the cells above and below it in its own column;
    /// right-side cells get none.
    /// </summary>
    public override void AddNotConnectedOverlays() {
        int currentX = X;
        int currentY = Y;
        // Arrows appear only for chips that play notes, outside loopEditMode, and whose
        // GoalDataComparisonInt equals the loaded level's goal data at this cell.
        if (!playsNotes || MonoBehaviorSingleton<PuzzleManager>.singleton.loopEditMode || MonoBehaviorSingleton<PuzzleManager>.singleton.loadedLevel.data.GetGoalData(currentX, currentY) != this.GoalDataComparisonInt()) {
            return;
        }
        // Only incoming chips are listed, by their last column, so cells that already feed this
        // chip get no arrow.
        List<Vector2> chipList = new List<Vector2>();

        for (int i = 0; i < connectedFrom.Count; i++)
        {
            chipList.Add(new Vector2(connectedFrom[i].X + connectedFrom[i].width - 1, connectedFrom[i].Y));
        }

        // If the chip is NOT connected to anything, visually show the areas it has the potential to get a connection from
        // The same overlay sprites are being used as the grid overlays that show potential locations to drag and snap

            if(chipType != ChipTypes.S){
                // Stimulus chips get no arrows. A vertical pair is hidden if either of its two
                // cells already holds an incoming chip.
                if (!chipList.Contains(new Vector2(currentX, currentY + 2)) && !chipList.Contains(new Vector2(currentX, currentY + 1)))
                {

                    if (currentY + 2 < Grid.verticalSlots)
                    {
                        GetArrowOverlay(OverlayPositions.upLeft2).transform.position = grid.slots[currentX, currentY + 2];
                    }
                    if (currentY + 1 < Grid.verticalSlots)
                    {
                        GetArrowOverlay(OverlayPositions.upLeft1).transform.position = grid.slots[currentX, currentY + 1];
                    }


                }

                if (!chipList.Contains(new Vector2(currentX, currentY - 2)) && !chipList.Contains(new Vector2(currentX, currentY - 1)))
                {
                    if (currentY - 2 >= 0)
                    {
                        GetArrowOverlay(OverlayPositions.downLeft2).transform.position = grid.slots[currentX, currentY - 2];
                    }
                    if (currentY - 1 >= 0)
                    {
                        GetArrowOverlay(OverlayPositions.downLeft1).transform.position = grid.slots[currentX, currentY - 1];
                    }


                }

                if (currentX - 1 >= 0 && currentY + 1 < Grid.verticalSlots)
                {
                    // checking/add left diag up
                    if (!chipList.Contains(new Vector2(currentX - 1, currentY + 1)))
                    {
                        GetArrowOverlay(OverlayPositions.leftDiagUp).transform.position = grid.slots[currentX - 1, currentY + 1];
                    }
                }

                if (currentX - 1 >= 0 && currentY - 1 >= 0)
                {
                    // checking/add left diag down
                    if (!chipList.Contains(new Vector2(currentX - 1, currentY - 1)))
                    {
                        GetArrowOverlay(OverlayPositions.leftDiagDown).transform.position = grid.slots[currentX - 1, currentY - 1];
                    }
                }

                if (!chipList.Contains(new Vector2(currentX - 2, currentY)) && !chipList.Contains(new Vector2(currentX - 1, currentY)))
                {
                    if (currentX - 2 >= 0)
                    {
                        GetArrowOverlay(OverlayPositions.left2).transform.position = grid.slots[currentX - 2, currentY];
                    }
                    if (currentX - 1 >= 0)
                    {
                        GetArrowOverlay(OverlayPositions.left1).transform.position = grid.slots[currentX - 1, currentY];
                    }

                }
            }
    }

    /// <summary>
    /// Lists the sixteen overlay positions used for drag cutouts. The list is filled before
    /// base.InitOverlays is called.
    /// </summary>
    protected override void InitOverlays() {
        dragOverlays = new List<OverlayPositions>();
        dragOverlays.Add(OverlayPositions.up1);
        dragOverlays.Add(OverlayPositions.up2);
        dragOverlays.Add(OverlayPositions.down1);
        dragOverlays.Add(OverlayPositions.down2);
        dragOverlays.Add(OverlayPositions.bothUp1);
        dragOverlays.Add(OverlayPositions.bothUp2);
        dragOverlays.Add(OverlayPositions.bothDown1);
        dragOverlays.Add(OverlayPositions.bothDown2);
        dragOverlays.Add(OverlayPositions.left1);
        dragOverlays.Add(OverlayPositions.left2);
        dragOverlays.Add(OverlayPositions.right1);
        dragOverlays.Add(OverlayPositions.right2);
        dragOverlays.Add(OverlayPositions.leftDiagUp);
        dragOverlays.Add(OverlayPositions.leftDiagDown);
        dragOverlays.Add(OverlayPositions.rightDiagUp);
        dragOverlays.Add(OverlayPositions.rightDiagDown);
        base.InitOverlays();
    }

    /// <summary>
    /// Ends a drag by clearing overlays and connections, then the chip is discarded, sent back to
    /// the tray, or snapped into the grid. Unmovable chips return null and get no base handling.
    /// </summary>
    public override TouchableObject touchRelease(Vector2 inputPos) {
        if (!unMovable) {
            ReturnOverlays();
            DestroyConnections();
            dragging = false;

            // A chip dropped with no overlap with the grid goes back to the pool. If the tray has
            // no chip of its type and this chip was not pre-placed, a replacement is spawned
            // there.
            if (!thisCollider.bounds.Intersects(grid.thisCollider.bounds))
            {
                ReturnToPool();
                if (!MonoBehaviorSingleton<ChipSpawner>.singleton.TrayContainsChipType(chipType) && !prePlaced) {
                    MonoBehaviorSingleton<ChipSpawner>.singleton.SpawnNewChipInTray(chipType, MonoBehaviorSingleton<PuzzleManager>.singleton.score, false);
                }
            } else { // If still within grid we need to see if its in or out of the tray
                // wasInTray is true only when this exact instance is the tray's chip for its type,
                // not merely another chip of the same type.
                bool wasInTray = false;
                if (MonoBehaviorSingleton<ChipSpawner>.singleton.trayChips.ContainsKey(chipType) && MonoBehaviorSingleton<ChipSpawner>.singleton.trayChips[chipType] == this) {
                    wasInTray = true;
                }
                // The chip is picked and registered in a single call; a null result means no slot
                // could take it.
                Vector3? newPosition = grid.FindNearestSlotAndAddToGrid(this, null, 0);
                if (!newPosition.HasValue) { 
                    // If nothing was found to snap, return to pool is it was dropped outside of the tray area otherwise put it back in the tray
                    if (!wasInTray) {
                        ReturnToPool();
                    } else {
                        MonoBehaviorSingleton<ChipSpawner>.singleton.ReturnChipToTray(this);
                    }
                    return base.touchRelease(inputPos);
                }

                // Lock into place and update connections
                transform.parent = grid.transform;
                TransformTo((Vector3)newPosition);

                // Only the first placement out of the tray removes the chip from trayChips,
                // reports it to Grid and subscribes PuzzleComplete, so later moves within the grid
                // never subscribe twice.
                if (wasInTray) {
                    // Remove this chip from the trayChips.
                    MonoBehaviorSingleton<ChipSpawner>.singleton.ChipPlacedFromTray(this);
                    Grid.ChipPlacedFromTray(chipType);
                    ChipPlacedFromTray();
                    Grid.PuzzleComplete += PuzzleComplete;
                }

                // Connections are found only after the transform has moved. If the chip is still
                // short of its threshold, arrow overlays show where inputs could attach.
                FindConnections();

                if (!atThreshold) {
                    AddNotConnectedOverlays();
                }
            }
            return base.touchRelease(inputPos);
        }
        return null;
    }

    /// <summary>
    /// The grid builds connections for this chip's cells first, then the base Chip logic runs, and
    /// finally grid.AddChip is passed the preplaced flag.
    /// </summary>
    public override void FindConnections(bool __preplaced = false) {
        grid.FindAllConnections(X, Y, width);
        base.FindConnections(__preplaced);
        grid.AddChip(__preplaced);
    }
}
