namespace UnityEngine { internal static class Placeholder {} }
