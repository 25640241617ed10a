/*
 * Drives menu navigation over a list of Selectables with Rewired input from player 0, tracking the
 * focused group in the static focusedList. Focus picks a starting button and selects it. Update
 * then skips one frame and afterwards moves the selection with repeating direction actions, either
 * stepping through the list on one axis or following the neighbours that BuildGridMap derives from
 * button positions. Confirm clicks the selected Button and cancel drops focus. In Grid mode
 * gridMap must be rebuilt whenever the button list changes, since Update indexes it by
 * selectedIndex.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

//========================================================================
//  2021-12-25
//  Add Var
//  <>onChangeFocus
//========================================================================
namespace BeastBreaker.UI
{
    public class SelectionGroup : MonoBehaviour
    {
        /// <summary>
        /// Action ids passed to Rewired's input queries for this player in Update.
        /// </summary>
        const int PlayerId = 0;
        const int ActionConfirm = 2;
        const int ActionCancel = 3;
        const int ActionUp = 6;
        const int ActionRight = 7;
        const int ActionLeft = 8;
        const int ActionDown = 9;

        public List<Selectable> buttons = new List<Selectable>();

        /// <summary>
        /// Shared across all groups; Focus overwrites it even after logging that another group
        /// holds it, and LoseFocus clears it only when it still points to this group.
        /// </summary>
        public static SelectionGroup focusedList
        { get; private set; }

        public static bool isAnythingFocused => focusedList != null;

        public bool isUnsafe
        { get;  set; }

        public bool isFocused
        { get; private set; }
        public int selectedIndex
        { get; private set; }

        public Selectable selectedButton
        {
            get
            {
                if (!isFocused) return null;

                return buttons[selectedIndex];
            }
        }
        public bool hasButtons => buttons.Count > 0;

        public Action onGainFocus;
        public Action onLoseFocus;
        public Action onChangeFocus;

        [Header("Behavior")]
        [Tooltip("Automatically use the Select action to click buttons")]
        public bool autoClick = true;
        public bool canManuallyLoseFocus = true;
        public bool loseFocusOnConfirm = true;
        public bool wrapSelection = true;
        public bool resetIndexOnFocus;
        /// <summary>
        /// Set by Focus and cleared by the next Update, which then reads no input, so input from
        /// the frame focus was gained is ignored and ClickSelectedButtonIfReady waits.
        /// </summary>
        public bool firstFrame
        { get; private set; }

        public Axis axis;

        /// <summary>
        /// A selectIndex of -1 keeps the stored index; fireEvent false suppresses onGainFocus and
        /// onChangeFocus.
        /// </summary>
        public void Focus(int selectIndex = -1 , bool fireEvent = true)
        {
            if (!isFocused && focusedList != null) 
                Debug.LogError($"ButtonList: Trying to focus on {name}, but {focusedList} is already selected", focusedList);

            if (buttons.Count == 0)
            {
                Debug.LogError("ButtonList has no valid options!", this);
                return;
            }

            if (!isFocused)
            {
                isFocused = true;
                focusedList = this;
                if (fireEvent) onGainFocus?.Invoke();

                if (resetIndexOnFocus) selectedIndex = 0;

                // Stepping back one and searching forward makes the stored index itself the first
                // candidate: with a stored index of 2, an inactive button 2 and an active button
                // 3, the search checks 2, then 3, and lands on 3.
                selectedIndex--;
                selectedIndex = GetNextButtonIndex(1);

                // With no usable button the search keeps the stepped-back index, which is -1 for a
                // stored index of 0.
                if (selectedIndex < 0)
                {
                    Debug.LogError("ButtonList has no valid options!", this);
                    selectedIndex = 0;
                }

                firstFrame = true;

                // A caller's index replaces the searched one and is used as given, without the
                // range clamp of the already-focused branch; it is forced so the button is
                // selected even when the index is unchanged.
                SelectButton(selectIndex != -1 ? selectIndex : selectedIndex, true, fireEvent);
            }
            else
            {
                // Already focused: only an explicit index moves the selection, clamped into range;
                // Focus() with no index changes nothing.
                if (selectIndex != -1) SelectButton(Mathf.Clamp(selectIndex, 0, buttons.Count - 1), false, fireEvent);
            }
        }

        public void Focus(Button onButton)
        {
            // IndexOf gives -1 for a button not in the list, which Focus treats as no explicit
            // index.
            Focus(buttons.IndexOf(onButton));
        }

        public void LoseFocus(bool fireEvent = true)
        {
            if (!isFocused) return;

            isFocused = false;
            if (focusedList == this) focusedList = null;
            if (fireEvent) onLoseFocus?.Invoke();
        }

        public static void LoseFocusAll()
        {
            if (focusedList != null)
                focusedList.LoseFocus();
        }

        private void OnDisable()
        {
            // Disabling the object drops focus and raises onLoseFocus.
            LoseFocus();
        }

        void Update()
        {
            if(!isFocused) return;

            if (firstFrame)
            {
                firstFrame = false;
                return;
            }

            // Rewired's GetButtonRepeating is true on the press and again at repeat intervals
            // while held.
            var player = ReInput.players.GetPlayer(PlayerId);
            if (axis == Axis.Grid)
            {
                if (buttons.Count != gridMap.Count)
                    Debug.LogError("Grid Map was not rebuilt when button list changed!");

                // Right wins over left when both are held; the vertical check below can move again
                // in the same frame, starting from the index the horizontal move produced.
                if (player.GetButtonRepeating(ActionRight))
                {
                    var map = gridMap[selectedIndex];
                    if (map.right.index != -1)
                        SelectButton(map.right.index, false, true);
                }
                else if (player.GetButtonRepeating(ActionLeft))
                {
                    var map = gridMap[selectedIndex];
                    if (map.left.index != -1)
                        SelectButton(map.left.index, false, true);
                }

                if (player.GetButtonRepeating(ActionUp))
                {
                    var map = gridMap[selectedIndex];
                    if (map.up.index != -1)
                        SelectButton(map.up.index, false, true);
                }
                else if (player.GetButtonRepeating(ActionDown))
                {
                    var map = gridMap[selectedIndex];
                    if (map.down.index != -1)
                        SelectButton(map.down.index, false, true);
                }
            }
            else
            {

                // On a line, right or down steps to the next index and left or up to the previous
                // one.
                var action = axis == Axis.Horizontal ? 
                    ActionRight : ActionDown;
                var reverseAction = axis == Axis.Horizontal ? 
                    ActionLeft : ActionUp;

                if (player.GetButtonRepeating(action))
                {
                    SelectButton(GetNextButtonIndex(1), false, true);
                }
                else if (player.GetButtonRepeating(reverseAction))
                {
                    SelectButton(GetNextButtonIndex(-1), false, true);
                }
            }

            if (autoClick)
            {
                if (player.GetButtonDown(ActionConfirm))
                {
                    ClickSelectedButton();
                    // Returning here keeps a cancel press in the same frame from being handled
                    // after the click.
                    return;
                }
            }
            if (canManuallyLoseFocus)
            {
                if (player.GetButtonDown(ActionCancel))
                {
                    LoseFocus();
                }
            }
        }

        public void ClickSelectedButtonIfReady()
        {
            if (!firstFrame)
                ClickSelectedButton();
        }

        public void ClickSelectedButton()
        {
            // Only Button components are clicked; other Selectables such as toggles are ignored.
            // Focus is dropped before onClick runs, so a handler can focus another group without
            // the already-focused error.
            if (selectedButton is Button b)
            {
                if (loseFocusOnConfirm) LoseFocus();
                b.onClick?.Invoke();
            }
        }

        /// <summary>
        /// Returns the next active and interactable button in direction dir. Past an end it either
        /// wraps and goes on searching from the other end, or stays on selectedIndex. If no button
        /// is usable it stays on selectedIndex.
        /// </summary>
        int GetNextButtonIndex(int dir)
        {
            if (dir == 0) Debug.LogError("ButtonList: Next Button Index Direction cannot be Zero", this);
            // Out-of-range starts wrap: with four buttons and selectedIndex 3, dir 1 gives
            // checkInd 0 when wrapSelection is on and otherwise returns 3 unchanged.
            var checkInd = selectedIndex + dir;
                    
            if (checkInd < 0)
            {
                if(!wrapSelection)
                    return selectedIndex;
                checkInd = buttons.Count - 1;
            }
            else if(checkInd >= buttons.Count)
            {
                if (!wrapSelection)
                    return selectedIndex;
                checkInd = 0;
            }
                    

            // At most one pass over the list, so a list with no usable button ends the loop and
            // falls through to selectedIndex.
            for (var tried = 0; tried < buttons.Count; tried++)
            {
                if (buttons[checkInd].gameObject.activeInHierarchy &&
                    buttons[checkInd].interactable)
                {
                    return checkInd;
                }

                checkInd += dir;

                if (dir < 0 && checkInd < 0)
                {
                    if (!wrapSelection)
                        return selectedIndex;
                    checkInd = buttons.Count - 1;
                }

                if (dir > 0 && checkInd >= buttons.Count)
                {
                    if (!wrapSelection)
                        return selectedIndex;
                    checkInd = 0;
                }

            }
            return selectedIndex;
        }

        void SelectButton(int index, bool forceSelection = false, bool fireEvent = true)
        {
            // Re-selecting the current index is skipped unless forced, and then onChangeFocus is
            // not raised.
            if (index == selectedIndex && !forceSelection)
                return;

            selectedIndex = index;

            // Selectable.Select makes this the EventSystem's selected object, which shows its
            // highlighted state.
            buttons[selectedIndex].Select();

            if (fireEvent) onChangeFocus?.Invoke();

        }

        public void ReplaceFullList(List<Selectable> newList)
        {
            // The list is taken by reference, and gridMap is not rebuilt here.
            buttons = newList;
            if (isFocused)
            {
                if (buttons.Count == 0)
                {
                    LoseFocus();
                    return;
                }
                selectedIndex = Mathf.Clamp(selectedIndex, 0, buttons.Count - 1);
                // Forced, so the new button at an unchanged index is selected too.
                SelectButton(selectedIndex, true);
            }
        }

        public enum Axis
        {
            Horizontal,
            Vertical,
            Grid
        }



        public List<NavigationMap> gridMap = new List<NavigationMap>();
        /// <summary>
        /// Per-button nearest neighbour in each direction, filled by BuildGridMap; an index of -1
        /// means no neighbour, which Update treats as a blocked move.
        /// </summary>
        public class NavigationMap
        {
            public int index;

            public DirData left = new DirData();
            public DirData right = new DirData();
            public DirData up = new DirData();
            public DirData down = new DirData();

            public class DirData
            {
                /// <summary>
                /// dist is the distance along the direction of travel and delta the offset across
                /// it; MaxValue means nothing found yet.
                /// </summary>
                public int index = -1;
                public float dist = float.MaxValue;
                public float delta = float.MaxValue;
               
                public void Clear()
                {
                    index = -1;
                    dist = float.MaxValue;
                    delta = float.MaxValue;
                }

                /// <summary>
                /// Ranks by sideways offset first and uses distance only when offsets are
                /// approximately equal: from (0,0), a button at (100,0) beats one at (30,40) for
                /// right, because 0 is smaller than 40.
                /// </summary>
                public bool IsCloser(float dist, float delta)
                {
                    if (delta < this.delta) return true;
                    if (!Mathf.Approximately(delta, this.delta)) return false;
                    if (dist < this.dist) return true;
                    
                    return false;
                }
            }

           
        }




        /// <summary>
        /// Compares every pair of active buttons by transform position projected to x and y, so the
        /// cost grows with the square of the button count; positions are read once, so moved
        /// buttons need another call.
        /// </summary>
        public void BuildGridMap()
        {
            gridMap = new List<NavigationMap>();
            for (int i = 0; i < buttons.Count; i++)
            {
                var map = new NavigationMap {index = i};
                gridMap.Add(map);
            }

            for (int i = 0; i < buttons.Count; i++)
            {
                // Inactive buttons keep every direction at -1 and are never chosen as anyone's
                // neighbour.
                if (!buttons[i].gameObject.activeInHierarchy) continue;
            
                var map = gridMap[i];
                Vector2 currentV2 = buttons[i].transform.position;

                for (int j = 0; j < buttons.Count; j++)
                {
                    if(i == j) continue;
                    if(!buttons[j].gameObject.activeInHierarchy) continue;
                    Vector2 otherV2 = buttons[j].transform.position;

                    var deltaX = otherV2.x - currentV2.x;
                    var absDeltaX = Mathf.Abs(deltaX);

                    var deltaY = otherV2.y - currentV2.y;
                    var absDeltaY = Mathf.Abs(deltaY);

                    // Only logged; a button at exactly the same position passes none of the strict
                    // comparisons below and is never a neighbour.
                    if(absDeltaX == 0 && absDeltaY == 0)
                    {
                        Debug.LogError("Trying to build grid with overlapping buttons: " + buttons[i].name + " / " + buttons[j].name);
                    }

                    // Horizontal and vertical are tested independently, so a diagonal button such
                    // as (30,40) is a candidate both right and up.
                    if (otherV2.x > currentV2.x)
                    {
                        if(map.right.IsCloser(deltaX, absDeltaY))
                        {
                            map.right.dist = deltaX;
                            map.right.delta = absDeltaY;
                            map.right.index = j;
                        }
                    }
                    else if (otherV2.x < currentV2.x)
                    {
                        if (map.left.IsCloser(-deltaX, absDeltaY))
                        {
                            map.left.dist = -deltaX;
                            map.left.delta = absDeltaY;
                            map.left.index = j;
                        }
                    }

                    if(otherV2.y > currentV2.y)
                    {
                        if (map.up.IsCloser(deltaY, absDeltaX))
                        {
                            map.up.dist = deltaY;
                            map.up.delta = absDeltaX;
                            map.up.index = j;
                        }
                    }
                    else if(otherV2.y < currentV2.y)
                    {
                        if (map.down.IsCloser(-deltaY, absDeltaX))
                        {
                            map.down.dist = -deltaY;
                            map.down.delta = absDeltaX;
                            map.down.index = j;
                        }
                    }

                }
            }
        }
    }
}
