// Namespaces that the game's files import (using ...) from outside libraries without using anything
// from them: each needs only to exist.
namespace ex2D { internal static class NamespaceAnchor { } }
namespace ex2D.Runtime { internal static class NamespaceAnchor { } }
namespace exUI { internal static class NamespaceAnchor { } }
namespace com.ootii.Messages { internal static class NamespaceAnchor { } }
namespace com.ootii.Tween { internal static class NamespaceAnchor { } }
namespace com.ootii.Tween.Tweens { internal static class NamespaceAnchor { } }
namespace P31.Localisation { internal static class NamespaceAnchor { } }
namespace ExRocket { internal static class NamespaceAnchor { } }
namespace FittedAnimations { internal static class NamespaceAnchor { } }
namespace ObjectUtil { internal static class NamespaceAnchor { } }
namespace GameEnums { internal static class NamespaceAnchor { } }
namespace Assets.Code.Actions { internal static class NamespaceAnchor { } }
