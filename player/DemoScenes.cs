// The plug-in demo scenes of the first commit: ParseDemo, IAPDemo, DemoTest, GameServiceDemo. Each holds its demo on a
// root, a Button per public parameterless method of the demo wired to it (the scene's OnClick entries) and the widget
// groups the demo switches on and off; the engine fills the other widget fields (Texts, InputFields, Dropdowns, Toggles).
using System.IO;
using System.Linq;
using System.Reflection;
using Ixreria;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public static class DemoScenes
    {
        public static void Register()
        {
            Engine.RegisterScene("ParseDemo", () =>
            {
                var demo = Demo<ParseDemoScript>("ParseDemo");
                demo.m_loginMethodDropDown = Dropdown(demo, "m_loginMethodDropDown");
                Group(demo, "m_normalLoginObj", "m_usernameField", "m_passwordField");
                Group(demo, "m_anonymousObj", "m_anonymousIDField");
                Group(demo, "m_facebookObj", "m_fbIdField", "m_fbAccessTokenField");
                Group(demo, "m_gpgamesObj", "m_gpgamesIdField", "m_gpgamesAccessTokenField");
                Group(demo, "m_gcenterObj", "m_gcenterIdField", "m_gcenterPKUrlField", "m_gcenterSigField", "m_gcenterSaltField", "m_gcenterTimeStampField", "m_gcenterBundleIDField");
                Group(demo, "m_xiaomiObj", "m_xiaomiIdField", "m_xiaomiLoginTokenField", "m_xiaomiDebug");
            });
            Engine.RegisterScene("IAPDemo", () =>
            {
                var demo = Demo<IAPDemoScript>("IAPDemo");
                demo.m_uiDropDownList = Dropdown(demo, "m_uiDropDownList");
            });
            Engine.RegisterScene("GameServiceDemo", () => Demo<IxreriaGameServiceDemo>("GameServiceDemo"));
            Engine.RegisterScene("DemoTest", () =>
            {
                var demo = Demo<DemoTestScript>("DemoTest");
                Group(demo, "Servers", "m_isStagingOn", "m_isPrelaunchOn", "m_isLiveOn");
                demo.m_isStagingOn.isOn = true;
                // The receipt-validation server the demo's config points at, serving the config's apps.
                var config = JsonUtility.FromJson<AppSettings>(File.ReadAllText(Application.dataPath + "/config.json"));
                ReceiptServer.Start(new System.Uri(config.stagingUrl).GetLeftPart(System.UriPartial.Authority) + "/", config.apps.ToDictionary(a => a.url_name, a => a.password));
            });
        }

        static T Demo<T>(string name) where T : MonoBehaviour
        {
            var demo = new GameObject(name).AddComponent<T>();
            foreach (var m in typeof(T).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => m.ReturnType == typeof(void) && m.GetParameters().Length == 0))
                Child(demo.gameObject, m.Name).AddComponent<Button>().onClick.AddListener(m.CreateDelegate<UnityAction>(demo));
            return demo;
        }

        // A child object holding the widgets of the named fields (the group itself is the field named group, if any).
        static void Group(Component demo, string group, params string[] fields)
        {
            var go = Child(demo.gameObject, group);
            demo.GetType().GetField(group)?.SetValue(demo, go);
            foreach (var f in fields.Select(demo.GetType().GetField)) f.SetValue(demo, Child(go, f.Name).AddComponent(f.FieldType));
        }

        static Dropdown Dropdown(Component demo, string name)
        {
            var dropdown = Child(demo.gameObject, name).AddComponent<Dropdown>();
            dropdown.captionText = Child(dropdown.gameObject, "Label").AddComponent<Text>();
            return dropdown;
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
