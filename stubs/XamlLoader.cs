// Stand-in for Xamarin.Forms' run-time XAML loading: fills the x:Class object from its embedded .xaml
// (attributes set properties or hook events to the root's methods, property elements, attached setters,
// content properties, x:Array, DataTemplate with {Binding}), and assigns the x:Name fields that
// stubs/Xaml.targets declared.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class XamlLoader
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Load(object root, string resource)
        {
            using var stream = root.GetType().Assembly.GetManifestResourceStream(resource);
            Fill(root, XDocument.Load(stream).Root, root, null, false);
        }

        static Type TypeOf(XName name)
        {
            var ns = name.NamespaceName == FormsNs ? "Xamarin.Forms" : name.NamespaceName.Split(';')[0].Replace("clr-namespace:", "");
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + name.LocalName)).FirstOrDefault(t => t != null);
        }

        static object Create(XElement e, object root, object item, bool templated)
        {
            if (e.Name == X + "Array") return e.Elements(X + "String").Select(s => s.Value).ToArray();
            if (e.Name.LocalName == "DataTemplate")
            {
                var content = e.Elements().Single();
                return new DataTemplate(each => Create(content, root, each, true));
            }
            var made = Activator.CreateInstance(TypeOf(e.Name));
            Fill(made, e, root, item, templated);
            return made;
        }

        static void Fill(object target, XElement e, object root, object item, bool templated)
        {
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (a.Name == X + "Name")
                {
                    if (target is Element element) element.StyleId = a.Value;
                    if (!templated) root.GetType().GetField(a.Value, Members)?.SetValue(root, target);
                }
                if (a.Name.Namespace != XNamespace.None) continue;
                object value = a.Value;
                if (a.Value.StartsWith("{Binding"))
                {
                    // A {Binding} outside a DataTemplate is dropped, and inside one the item's
                    // value is read once; Forms creates a live binding that tracks BindingContext
                    // and property changes.
                    if (!templated) continue;
                    var path = a.Value.Substring(8).TrimEnd('}').Trim();
                    value = path == "." ? item : item.GetType().GetProperty(path).GetValue(item);
                }
                var dot = a.Name.LocalName.IndexOf('.');
                if (dot < 0) Set(target, a.Name.LocalName, value, root);
                else Attach(TypeOf(XName.Get(a.Name.LocalName.Substring(0, dot), e.Name.NamespaceName)), a.Name.LocalName.Substring(dot + 1), target, value);
            }
            foreach (var child in e.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    var type = target.GetType();
                    // Chooses the content property by the names Content, Children or View; Forms
                    // uses the type's ContentProperty attribute.
                    Put(target, type.GetProperty("Content") ?? type.GetProperty("Children") ?? type.GetProperty("View"), Create(child, root, item, templated));
                    continue;
                }
                var owner = TypeOf(XName.Get(child.Name.LocalName.Substring(0, dot), child.Name.NamespaceName));
                var name = child.Name.LocalName.Substring(dot + 1);
                var property = owner != null && owner.IsInstanceOfType(target) ? target.GetType().GetProperty(name) : null;
                if (property != null)
                    foreach (var value in child.Elements()) Put(target, property, Create(value, root, item, templated));
                else if (owner?.GetMethod("Set" + name) != null)
                    Attach(owner, name, target, Create(child.Elements().Single(), root, item, templated));
            }
        }

        // Attached properties: only those whose owner has a setter (NavigationPage.TitleView); others are layout only.
        static void Attach(Type owner, string name, object target, object value) =>
            owner?.GetMethod("Set" + name)?.Invoke(null, new[] { target, value });

        static void Put(object target, PropertyInfo property, object value)
        {
            if (property.CanWrite && property.PropertyType.IsInstanceOfType(value)) property.SetValue(target, value);
            else if (property.GetValue(target) is IList list) list.Add(value);
        }

        static void Set(object target, string name, object value, object root)
        {
            var evt = target.GetType().GetEvent(name);
            if (evt != null)
            {
                var handler = root.GetType().GetMethod((string)value, Members);
                evt.AddEventHandler(target, Delegate.CreateDelegate(evt.EventHandlerType, root, handler));
                return;
            }
            var property = target.GetType().GetProperty(name);
            // An unknown property is skipped silently in this stub, where Forms raises a
            // XamlParseException.
            if (property == null || !property.CanWrite) return;
            var type = property.PropertyType;
            // Strings convert only to Color, ImageSource or IConvertible types; Forms applies each
            // type's TypeConverter, so a value such as a Thickness of "10,5" fails here.
            if (value is string text && type != typeof(string) && type != typeof(object))
            {
                if (type == typeof(Color))
                {
                    var named = typeof(Color).GetField(text);
                    if (!text.StartsWith("#") && named == null) return;
                    value = named != null ? named.GetValue(null) : Color.FromHex(text);
                }
                else if (type == typeof(ImageSource)) value = ImageSource.FromFile(text);
                else value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            property.SetValue(target, value);
        }
    }
}
