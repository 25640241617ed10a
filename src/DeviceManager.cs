/*
 * Tracks screen orientation and player 0's input device every frame and raises static events when
 * either changes. Awake keeps the first instance in I, and Start and Update both call PollChanges.
 * Orientation is checked every frame. The controller and mouse checks wait until ReInput.isReady.
 * The active controller decides whether the cursor is hidden by a gamepad press, and whether the
 * screen may sleep.
 */
using System;
using UnityEngine;
using Rewired;
using System.Linq;

namespace BeastBreaker
{
    public class DeviceManager : MonoBehaviour
    {
        public static DeviceManager I { get; private set; }

        public enum DeviceOrientation
        {
            None,
            Portrait,
            Landscape
        }
        /// <summary>
        /// Starts as None, which PollOrientation never produces, so the first poll in Start always
        /// changes it and raises onChangeOrientation once.
        /// </summary>
        public DeviceOrientation orientation { get; private set; }
        public bool isLandscape => orientation == DeviceOrientation.Landscape;
        public bool isPortrait => orientation == DeviceOrientation.Portrait;

        public static Action onChangeOrientation;

        public Rewired.Controller activeController { get; private set; }

        public bool hasTouch => Input.touchSupported;
        public bool hasMouse => ReInput.controllers.Mouse != null;
        public bool hasKeyboard => ReInput.controllers.Keyboard != null;
        public bool isUsingGamepad => IsValidGamepad(activeController);
        /// <summary>
        /// Looks at every controller assigned to player 0, not only the last active one, so a
        /// connected but idle joystick counts here.
        /// </summary>
        public bool isGamepadConnected => ReInput.players.GetPlayer(0).controllers.Controllers.Any(c => IsValidGamepad(c));

        public static Action onChangeController;
        public bool isUsingMouse { get; private set; }
        public static Action onChangeMouse;


        public bool isTablet { get; private set; }

        private void Awake()
        {
            if ( I != null )
            {
                Destroy( gameObject );
                return;
            }

            I = this;
        }

        private void Start()
        {
            PollChanges();
        }

        private void Update()
        {
            PollChanges();
        }

        private void PollChanges()
        {
            PollOrientation();

            if (ReInput.isReady)
            {
                Rewired.Player p = ReInput.players.GetPlayer(0);
                Rewired.Controller controller = p.controllers.GetLastActiveController();
                // A last-active controller that is no longer connected is treated as none, so
                // unplugging it changes activeController to null and logs the disconnect.
                if (controller != null && !controller.isConnected)
                {
                    controller = null;
                }
                if (controller != activeController)
                {
                    Debug.Log(controller != null ? 
                        $"New active controller: {controller.hardwareName} [{controller.hardwareTypeGuid}]" :
                        "Controller disconnected.");
                    activeController = controller;
                    onChangeController?.Invoke();
                }

                // Mouse mode ends only on a button press by player 0 while the active controller
                // is a connected joystick. It starts again on any nonzero mouse axis movement.
                // Cursor visibility follows each switch.
                if (isUsingMouse)
                {
                    if (isUsingGamepad &&
                        p.GetAnyButtonDown())
                    {
                        isUsingMouse = false;
                        Cursor.visible = false;
                        onChangeMouse?.Invoke();
                    }
                }
                else
                {
                    float mouseX = Input.GetAxis("Mouse X");
                    float mouseY = Input.GetAxis("Mouse Y");
                    if (mouseX != 0 || mouseY != 0)
                    {
                        isUsingMouse = true;
                        Cursor.visible = true;
                        onChangeMouse?.Invoke();
                    }
                }
                // Runs every frame once Rewired is ready: sleep is disabled only while a joystick
                // is the active controller, otherwise the system setting applies again.
                Screen.sleepTimeout = isUsingGamepad ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
            }
        }

        private void PollOrientation()
        {
            // A square screen counts as landscape. For example, 1080 by 1920 gives Portrait and
            // 1920 by 1080 gives Landscape.
            var or = Screen.width >= Screen.height ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            if (or != orientation)
            {
                orientation = or;
                onChangeOrientation?.Invoke();
            }
        }

        /// <summary>
        /// A controller counts as a gamepad only if it is non-null, connected and of type Joystick,
        /// so mouse and keyboard never qualify.
        /// </summary>
        private bool IsValidGamepad(Rewired.Controller controller)
        {
            if (controller == null)
            {
                return false;
            }
            if (!controller.isConnected)
            {
                return false;
            }
            if (controller.type != ControllerType.Joystick)
            {
                return false;
            }
            return true;
        }
    }
}
