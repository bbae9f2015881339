/*
 * Maps game actions to gamepad buttons for a chosen control scheme. All schemes bind the same four
 * face buttons to jump and the three hats, and they differ only in the movement input. Values are
 * fixed in the constructor and exposed through getters only, so a copy cannot be changed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace HeroesOfHat.Users.Input
{
  public struct GamepadControls
  {
    private ControlScheme controlScheme;
    private Buttons movement;
    private Buttons jump;
    private Buttons hat1;
    private Buttons hat2;
    private Buttons hat3;

    public ControlScheme LayoutType 
    {
      get { return controlScheme; } 
    }

    public Buttons Movement 
    {
      get { return movement; }
    }

    public Buttons Jump 
    {
      get { return jump; }
    }

    public Buttons Hat1 
    {
      get { return hat1; }
    }

    public Buttons Hat2 
    {
      get { return hat2; }
    }

    public Buttons Hat3 
    {
      get { return hat3; }
    }
    
    /// <summary>
    /// Each branch assigns all six fields, so none is left at its default value.
    /// </summary>
    public GamepadControls(ControlScheme layoutType)
    {
      switch(layoutType)
      {
        case ControlScheme.Dpad:
          this.controlScheme = ControlScheme.Dpad;
          this.jump = Buttons.A; //X
          this.hat1 = Buttons.X; //Square
          this.hat2 = Buttons.Y; //Triangle
          this.hat3 = Buttons.B; //Circle
          this.movement = Buttons.DPadUp; //D-Pad Up
          break;

        case ControlScheme.RightStick:
          this.controlScheme = ControlScheme.RightStick;
          this.jump = Buttons.A; //X
          this.hat1 = Buttons.X; //Square
          this.hat2 = Buttons.Y; //Triangle
          this.hat3 = Buttons.B; //Circle
          this.movement = Buttons.RightStick; //Right Stick
          break;

        case ControlScheme.LeftStick:
          this.controlScheme = ControlScheme.LeftStick;
          this.jump = Buttons.A; //X
          this.hat1 = Buttons.X; //Square
          this.hat2 = Buttons.Y; //Triangle
          this.hat3 = Buttons.B; //Circle
          this.movement = Buttons.LeftStick; //Left Stick
          break;
        // Any value not matched above, Default included, becomes Default with D-pad Down as
        // movement, so this is the only branch where LayoutType can differ from the argument.
        default:
          this.controlScheme = ControlScheme.Default;
          this.movement = Buttons.DPadDown; //D-Pad Down
          this.jump = Buttons.A; //X
          this.hat1 = Buttons.X; //Square
          this.hat2 = Buttons.Y; //Triangle
          this.hat3 = Buttons.B; //Circle
          break;
      }
    }
  }
}
