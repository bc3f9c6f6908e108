namespace chat
{
    public static class ChatBuild
    {
        public static bool isProduction = false;
        // Moves simulated users around the device user (ChatSimulator); never in production.
        public static bool enableSimulation = false;
    }
}
