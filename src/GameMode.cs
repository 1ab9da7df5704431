/*
 * Declares the game modes, with Unknown first so it is the default.
 */
namespace SyvaVex;

public enum GameMode
{
    Unknown,
    Singleplayer,
    Convoy,
    Multiplayer,
}
