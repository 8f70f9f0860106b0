// Stand-in for namespaces the scripts import but never use (UniRx, Spine's Unity runtime, GameDataEditor, two Unity engine namespaces).
namespace UniRx { }
namespace Spine.Unity { }
namespace GameDataEditor { }
namespace UnityEngine.SceneManagement { }
namespace UnityEngine.SocialPlatforms { }
