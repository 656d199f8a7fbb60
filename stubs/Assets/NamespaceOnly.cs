// Stand-ins for NiceVibrations and GameDataEditor (store assets): the game only names their namespaces in
// `using` lines and calls nothing in them.
namespace MoreMountains.NiceVibrations { internal static class NamespaceMarker { } }
namespace GameDataEditor { internal static class NamespaceMarker { } }
