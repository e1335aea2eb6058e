/* Stand-in for the game's native library "game" (libgame.so), which gives the database key:
   `[DllImport("game")] static extern IntPtr _game();` in DatabaseAccessor.GetKey, read with
   Marshal.PtrToStringAnsi. This one returns an empty string, so the databases are plain SQLite.
   The string is static: the caller reads it and never frees it.
   Plugins.csproj compiles this file with the machine's cc into libgame.so before each build. */
const char *_game(void)
{
	return "";
}
