/*
 * Manages keyboard and gamepad navigation over a list of Selectables, driven by Rewired input from
 * player 0, and tracks the currently focused list in a static field. Focus marks the list focused,
 * fires onGainFocus and selects a usable button. Each Update after the first focused frame then
 * moves the selection in one of two ways: in list order, skipping inactive or non-interactable
 * buttons, or through the gridMap neighbours that BuildGridMap works out from button positions.
 * The Select action clicks the selected Button and the Back action drops focus. gridMap is indexed
 * by selectedIndex, so BuildGridMap must be rerun whenever the buttons change.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BeastBreaker.UI
{
    public class ButtonList : MonoBehaviour
    {
        /// <summary>
        /// Horizontal and Vertical step through buttons in list order with the Right/Left or
        /// Down/Up actions; Grid moves to the neighbours stored in gridMap.
        /// </summary>
        public enum Axis
        {
            Horizontal,
            Vertical,
            Grid
        }

        /// <summary>
        /// Rewired action ids polled on player 0 in Update.
        /// </summary>
        const int SelectAction = 2;
        const int BackAction = 3;
        const int UpAction = 6;
        const int RightAction = 7;
        const int LeftAction = 8;
        const int DownAction = 9;

        //DataRefs
        public List<Selectable> buttons = new List<Selectable>();

        //Edit-Time References
        [Header("Behavior")]
        [Tooltip("Automatically use the Select action to click buttons")]
        public bool autoClick = true;
        /// <summary>
        /// When true, the Back action in Update drops focus.
        /// </summary>
        public bool canManuallyLoseFocus = true;
        /// <summary>
        /// When true, ClickSelectedButton drops focus before invoking the click.
        /// </summary>
        public bool loseFocusOnConfirm = true;
        /// <summary>
        /// Lets sequential stepping and Focus's search run past one end of the list to the other;
        /// without it, stepping past an end keeps the current index.
        /// </summary>
        public bool wrapSelection = true;

        public Axis axis;
        /// <summary>
        /// When true, Focus restarts its search for a usable button at index 0 instead of at the
        /// last selected index.
        /// </summary>
        public bool resetIndexOnFocus;


        /// <summary>
        /// One entry per button, in the same order; Update reads gridMap[selectedIndex] in Grid
        /// mode.
        /// </summary>
        public List<NavigationMap> gridMap = new List<NavigationMap>();

        /// <summary>
        /// Nearest neighbour in each direction for the button at index; an index of -1 means no
        /// neighbour, and Update then leaves the selection where it is.
        /// </summary>
        public class NavigationMap
        {
            public int index;
            public DirData left = new DirData();
            public DirData right = new DirData();
            public DirData up = new DirData();
            public DirData down = new DirData();
        
            /// <summary>
            /// Best candidate found so far for one direction: index, dist along the direction and
            /// delta as the off-axis offset, all starting at "none".
            /// </summary>
            public class DirData
            {
                public void Clear()
                {
                    index = -1;
                    dist = float.MaxValue;
                    delta = float.MaxValue;
                }
            
                /// <summary>
                /// Ranks by off-axis offset first and uses distance only to break near-ties. With a
                /// stored delta 2 and dist 5, a candidate at delta 1 and dist 50 wins, one at delta
                /// 2 and dist 3 wins, and one at delta 3 loses at any distance.
                /// </summary>
                public bool IsCloser(float dist, float delta)
                {
                    if (delta < this.delta)
                    {
                        return true;
                    }

                    if (Mathf.Approximately(delta, this.delta))
                    {
                        if (dist < this.dist)
                        {
                            return true;
                        }
                    }

                    return false;
                }

                public int index = -1;
                public float dist = float.MaxValue;
                public float delta = float.MaxValue;
            }
        }


        /// <summary>
        /// onGainFocus fires from Focus before the first selection is made; onChangeFocus fires
        /// from each SelectButton call that changes or forces the selection while fireEvent is
        /// true.
        /// </summary>
        public Action onGainFocus;
        public Action onLoseFocus;
        public Action onChangeFocus;


        //States
        public static ButtonList pendingFocusList { get; set; }
        /// <summary>
        /// Set only by Focus and cleared by LoseFocus of the same list; pendingFocusList is a
        /// separate slot that lets an unfocused list take focus by itself in Update.
        /// </summary>
        public static ButtonList focusedList { get; private set; }
        public static bool isAnythingFocused => focusedList != null;

        public bool isUnsafe { get; set; }

        public bool isFocused { get; private set; }

        public int selectedIndex { get; private set; }

        /// <summary>
        /// Null while unfocused; otherwise indexes buttons directly, so selectedIndex has to stay
        /// inside the list, which ReplaceFullList keeps by clamping.
        /// </summary>
        public Selectable selectedButton
        {
            get
            {
                if (!isFocused) return null;
                else return buttons[selectedIndex];
            }
        }
        
        public bool hasButtons => buttons.Count > 0;

        /// <summary>
        /// Set when Focus gains focus and cleared by the next Update, which then skips input;
        /// ClickSelectedButtonIfReady also waits for it to clear.
        /// </summary>
        public bool firstFrame { get; private set; }

        /// <summary>
        /// When not yet focused, claims the static focus even if another list holds it (only
        /// logging an error) and selects selectIndex if given, else the first usable button at or
        /// after the remembered index. When already focused, it only moves to selectIndex clamped
        /// into range, and -1 does nothing. An empty list is refused before any state changes.
        /// </summary>
        public void Focus(int selectIndex = -1, bool fireEvent = true)
        {
            if (!isFocused && focusedList != null)
            {
                Debug.LogError($"ButtonList: Trying to focus on {name}, but {focusedList} is already selected", focusedList);
            }

            if (buttons.Count == 0)
            {
                Debug.LogError($"ButtonList has no valid options!", this);
                return;
            }
            
            if (!isFocused)
            {

                isFocused = true;
                focusedList = this;

                GameManager.Log($"ButtonList: {name} Gains Focus", LogFilter.Input, this);


                if (fireEvent)
                    onGainFocus?.Invoke();

                if (resetIndexOnFocus)
                    selectedIndex = 0;

                // Stepping back one lets GetNextButtonIndex(1) test the remembered index itself
                // first: from 2 it becomes 1 and the search starts at 2; from 0 it becomes -1 and
                // the search starts at 0.
                selectedIndex--;
                selectedIndex = GetNextButtonIndex(1);

                // GetNextButtonIndex returns the decremented index when it finds nothing usable,
                // so starting from 0 this is -1.
                if (selectedIndex < 0)
                {
                    Debug.LogError($"ButtonList has no valid options!", this);
                    selectedIndex = 0;
                }

                firstFrame = true;
                
                // Forced so Select() and onChangeFocus run even when the chosen index equals the
                // stored one. A caller's selectIndex reaches this call without clamping.
                SelectButton(selectIndex != -1 ? selectIndex : selectedIndex, true, fireEvent);
            }
            else
            {
                if (selectIndex != -1)
                    SelectButton(Mathf.Clamp(selectIndex, 0, buttons.Count - 1), fireEvent: fireEvent);
            }
        }

        public void Focus(Button onButton)
        {
            // IndexOf gives -1 for a button not in the list, which Focus takes as no preferred
            // index.
            Focus(buttons.IndexOf(onButton));
        }

        /// <summary>
        /// The EventSystem selection is cleared only when it is one of these buttons, and
        /// focusedList is cleared only when it still points here, so another list that has taken
        /// focus keeps it.
        /// </summary>
        public void LoseFocus(bool fireEvent = true)
        {
            if (!isFocused)
                return;


            if (EventSystem.current != null)
            {
                var eventSystem = EventSystem.current.GetComponent<EventSystem>();
                if (eventSystem.currentSelectedGameObject != null && buttons.Contains(eventSystem.currentSelectedGameObject.GetComponent<Selectable>()))
                {
                    eventSystem.SetSelectedGameObject(null);
                }
            }

            isFocused = false;
            if (focusedList == this)
                focusedList = null;

            GameManager.Log($"ButtonList: {name} Lost Focus", LogFilter.Input, this);

            if (fireEvent)
                onLoseFocus?.Invoke();

        }

        /// <summary>
        /// Affects only the list stored in focusedList and fires its onLoseFocus.
        /// </summary>
        public static void LoseFocusAll()
        {
            if (focusedList != null)
                focusedList.LoseFocus();
        }

        /// <summary>
        /// Releases the static focus so a disabled list does not stay in focusedList.
        /// </summary>
        void OnDisable()
        {
            LoseFocus();
        }


        //Runtime Functions
        void Update()
        {
            // Runs before the focus check, so the frame is consumed even for a list that lost
            // focus right after gaining it.
            if (firstFrame)
            {
                firstFrame = false;
                return; //eat the first one to filter starting universal inputs
            }

            if (!isFocused)
            {
                // An unfocused list acts only when it is the pending list and
                // GameManager.IsIntentionButtonDown reports true; it then goes through the full
                // Focus path.
                if (pendingFocusList == this && GameManager.IsIntentionButtonDown())
                {
                    Focus();
                }
                return;
            }

            var player = ReInput.players.GetPlayer(0);

            // A count mismatch is only logged; the navigation below still reads gridMap at
            // selectedIndex.
            if (axis == Axis.Grid)
            {
                //move using grid dims
                if (buttons.Count != gridMap.Count)
                {
                    Debug.LogError($"Grid Map was not rebuilt when button list changed!");
                }

                // Horizontal and vertical input are checked separately, so a diagonal press can
                // move twice in one frame, with the vertical step reading the map of the button
                // just reached. Grid targets are not checked for interactable.
                if (player.GetButtonRepeating(RightAction))
                {
                    var nm = gridMap[selectedIndex];
                    if (nm.right.index != -1)
                    {
                        SelectButton(nm.right.index);
                    }
                }
                else if (player.GetButtonRepeating(LeftAction))
                {
                    var nm = gridMap[selectedIndex];
                    if (nm.left.index != -1)
                    {
                        SelectButton(nm.left.index);
                    }
                }

                if (player.GetButtonRepeating(UpAction))
                {
                    var nm = gridMap[selectedIndex];
                    if (nm.up.index != -1)
                    {
                        SelectButton(nm.up.index);
                    }
                }
                else if (player.GetButtonRepeating(DownAction))
                {
                    var nm = gridMap[selectedIndex];
                    if (nm.down.index != -1)
                    {
                        SelectButton(nm.down.index);
                    }
                }
            }
            else
            {
                //move sequentially
                var forwardButton = axis == Axis.Horizontal ? RightAction : DownAction;
                var backwardButton = axis == Axis.Horizontal ? LeftAction : UpAction;

                // GetButtonRepeating lets a held direction keep stepping. SelectButton ignores a
                // step that returns the same index, so reaching an end without wrap fires no
                // onChangeFocus.
                if (player.GetButtonRepeating(forwardButton))
                {
                    SelectButton(GetNextButtonIndex(1));
                }

                else if (player.GetButtonRepeating(backwardButton))
                {
                    SelectButton(GetNextButtonIndex(-1));
                }
            }

            // Select wins over Back in the same frame; with autoClick off, the Select action is
            // not handled here at all.
            if (autoClick && player.GetButtonDown(SelectAction))
            {
                ClickSelectedButton();
            }
            else if (canManuallyLoseFocus && player.GetButtonDown(BackAction))
            {
                LoseFocus();
            }
        }

        /// <summary>
        /// Lets outside callers click the selected button except on the frame focus was just
        /// gained.
        /// </summary>
        public void ClickSelectedButtonIfReady()
        {
            if (!firstFrame)
            {
                ClickSelectedButton();
            }
        }

        /// <summary>
        /// Only a Button is clicked; other Selectables, or no selection while unfocused, do
        /// nothing. Focus is dropped before onClick runs, so a handler that focuses another list
        /// finds focusedList empty and logs no error.
        /// </summary>
        public void ClickSelectedButton()
        {
            if (selectedButton is Button button)
            {
                if (loseFocusOnConfirm)
                    LoseFocus();

                button.onClick?.Invoke();
            }
        }

        /// <summary>
        /// Steps by dir past buttons that are inactive in the hierarchy or not interactable.
        /// Without wrapSelection, going past either end keeps the current index, and so does
        /// finding no usable button.
        /// </summary>
        int GetNextButtonIndex(int dir)
        {
            // Execution continues; with dir 0 the search only ever tests the current index and
            // ends up returning selectedIndex.
            if (dir == 0) Debug.LogError("ButtonList: Next Button Index Direction cannot be Zero", this);

            // Example with 4 buttons at index 3 and dir 1: with wrap the search starts at 0, and
            // without it 3 is returned at once.
            var startIndex = selectedIndex + dir;

            if (startIndex < 0)
            {
                if (!wrapSelection) return selectedIndex;
                startIndex = buttons.Count - 1;
            }
            else if (startIndex >= buttons.Count)
            {
                if (!wrapSelection) return selectedIndex;
                startIndex = 0;
            }
            
            int i = startIndex;
            // Tries at most buttons.Count positions, and the checks inside handle running past an
            // end after the start. With buttons 0 to 3, index 1, dir 1 and button 2 inactive,
            // button 3 is returned; if 3 is also inactive and wrap is off, reaching 4 returns 1.
            for (int tried = 0; tried < buttons.Count; tried++)
            {
                if (dir < 0 && i < 0)
                {
                    if (!wrapSelection) return selectedIndex;
                    i = buttons.Count - 1;
                }

                if (dir > 0 && i >= buttons.Count)
                {
                    if (!wrapSelection) return selectedIndex;
                    i = 0;
                }
                
                if (buttons[i].gameObject.activeInHierarchy && buttons[i].interactable)
                {
                    return i;
                }
                
                i += dir;
            }
            
            return selectedIndex;
        }

        /// <summary>
        /// No bounds check here; callers pass indexes from GetNextButtonIndex, gridMap or a clamp.
        /// Calling with the same index and no force does nothing.
        /// </summary>
        void SelectButton(int index, bool forceSelection = false, bool fireEvent = true)
        {
            if (index != selectedIndex || forceSelection)
            {
                selectedIndex = index;
                buttons[selectedIndex].Select();

                if (fireEvent)
                {
                    onChangeFocus?.Invoke();
                }
            }

        }

        /// <summary>
        /// Stores the given list itself, not a copy, and does not rebuild gridMap, so Grid lists
        /// need BuildGridMap afterwards. An unfocused list keeps its selectedIndex untouched.
        /// </summary>
        public void ReplaceFullList(List<Selectable> newList)
        {
            buttons = newList;

            if (isFocused)
            {
                //nothing left to focus on, lose focus
                if (buttons.Count == 0)
                {
                    LoseFocus();
                    return;
                }

                //ensure focus isn't on an empty index
                selectedIndex = Mathf.Clamp(selectedIndex, 0, buttons.Count - 1);

                // Forced so the button now at that index is selected and onChangeFocus fires even
                // though the index is unchanged.
                SelectButton(selectedIndex, true);
            }
        }

        /// <summary>
        /// Compares every active button with every other active one using world positions flattened
        /// to x and y. A candidate strictly to the right or left competes for that side, and one
        /// strictly above or below competes for up or down, so a diagonal candidate can fill both.
        /// From (0,0), with A at (10,1) and B at (3,4), right picks A (offset 1 beats 4) and up
        /// picks B (offset 3 beats 10). Inactive buttons keep an entry with every index -1 and are
        /// never chosen as targets.
        /// </summary>
        public void BuildGridMap()
        {
            gridMap = new List<NavigationMap>();
            
            for (int i = 0; i < buttons.Count; i++)
            {
                NavigationMap nm = new NavigationMap();
                nm.index = i;
                gridMap.Add(nm);
            }

            for (int i = 0; i < buttons.Count; i++)
            {
                if (buttons[i].gameObject.activeInHierarchy)
                {
                    var nm = gridMap[i];
                    var pos = (Vector2) buttons[i].transform.position;

                    for (int c = 0; c < buttons.Count; c++)
                    {
                        if (i == c) continue;
                        if (!buttons[c].gameObject.activeInHierarchy) continue;
                        
                        var cPos = (Vector2) buttons[c].transform.position;

                        float deltaX = cPos.x - pos.x;
                        float absDeltaX = Mathf.Abs(deltaX);
                        
                        float deltaY = cPos.y - pos.y;
                        float absDeltaY = Mathf.Abs(deltaY);

                        // Buttons at the same x and y are skipped as candidates for each other.
                        if (absDeltaX == 0 && absDeltaY == 0)
                        {
                            Debug.LogError("Trying to build grid with overlapping buttons: " + buttons[i].name + " / " + buttons[c].name);
                            continue;
                        }
                        
                        if (cPos.x > pos.x)
                        {
                            if (nm.right.IsCloser(deltaX, absDeltaY))
                            {
                                nm.right.dist = deltaX;
                                nm.right.delta = absDeltaY;
                                nm.right.index = c;
                            }
                        }
                        else if (cPos.x < pos.x)
                        {
                            if (nm.left.IsCloser(-deltaX, absDeltaY))
                            {
                                nm.left.dist = -deltaX;
                                nm.left.delta = absDeltaY;
                                nm.left.index = c;
                            }
                        }

                        if (cPos.y > pos.y)
                        {
                            if (nm.up.IsCloser(deltaY, absDeltaX))
                            {
                                nm.up.dist = deltaY;
                                nm.up.delta = absDeltaX;
                                nm.up.index = c;
                            }
                        }
                        else if (cPos.y < pos.y)
                        {
                            if (nm.down.IsCloser(-deltaY, absDeltaX))
                            {
                                nm.down.dist = -deltaY;
                                nm.down.delta = absDeltaX;
                                nm.down.index = c;
                            }
                        }
                    }
                }

            }
        }
    }


}
