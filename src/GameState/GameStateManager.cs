namespace ELLEDEX.GameState
{
    /// <summary>
    /// Where the game is. The game sets both values as the player moves between menu and dungeon.
    /// </summary>
    public static class GameStateManager
    {
        public enum GameState
        {
            Menu,
            OnFloor
        }

        public static GameState eGameState { get; set; }
        public static bool bInTutorial { get; set; }
    }
}
