// Network races cannot be chosen from the menus; this only answers whether this game hosts one.
public static class NetworkController
{
    public static bool IsHost;
}
