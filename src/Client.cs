// The racer slot of each of the four local players; slots 0 to 3 in a local game.
public static class Client
{
    public static byte[] localPlayerIDs = { 0, 1, 2, 3 };
}
