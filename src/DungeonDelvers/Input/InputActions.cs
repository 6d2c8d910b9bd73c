/*
 * The class Unity generates from the game's input actions asset, in its plainest form: the Player
 * map with Move (W/A/S/D as one 2D vector), Sprint (Left Shift) and Jump (Space).
 */
using UnityEngine.InputSystem;

namespace DungeonDelvers.Input
{
    public class InputActions
    {
        public PlayerActions Player { get; } = new PlayerActions();

        public class PlayerActions
        {
            public InputAction Move { get; } = new InputAction("Move", InputActionType.Value);
            public InputAction Sprint { get; } = new InputAction("Sprint", InputActionType.Button, "<Keyboard>/leftShift");
            public InputAction Jump { get; } = new InputAction("Jump", InputActionType.Button, "<Keyboard>/space");

            public PlayerActions()
            {
                Move.AddCompositeBinding("2DVector")
                    .With("Up", "<Keyboard>/w")
                    .With("Down", "<Keyboard>/s")
                    .With("Left", "<Keyboard>/a")
                    .With("Right", "<Keyboard>/d");
            }

            public void Enable()
            {
                Move.Enable();
                Sprint.Enable();
                Jump.Enable();
            }

            public void Disable()
            {
                Move.Disable();
                Sprint.Disable();
                Jump.Disable();
            }
        }
    }
}
