using System;
using System.Text;
using System.IO;
using System.Xml;

namespace ThrottleLibrary.Componentes.AppDB
{
    /// <summary>
    /// Clase para manejar aplicaciones a través del AppDB
    /// </summary>
    public class App : IComparable
    {

        // Indicador de Importacion
        private bool imported = false;
        //           Nombre           Icono            Ejecutable          Titulo              Identificador       Categorías        Parametro      
        private string name, icon, iconDef, exec, execDef, title, id, param = "", categories = "all";
        private bool used = false;
        private static Random rd = new Random();

        /// <summary>
        /// Constructor por defecto
        /// </summary>
        public App()
        {
            // Every App gets a random id. The XML constructor overrides it when the node has an
            // id.
            Id = GenId();
        }

        /// <summary>
        /// Constructor del objeto App a partir de un nodo XML
        /// </summary>
        /// <param name="xn">XmlNode con la informacion del objeto</param>
        public App(XmlNode xn)
        {
            // The name attribute is required. Without it this line throws NullReferenceException.
            this.name = xn.Attributes["name"].InnerText;
            if (xn.Attributes["used"] != null)
            {
                this.used = Boolean.Parse(xn.Attributes["used"].InnerText);
            }
            if (xn.Attributes["exec"] != null)
            {
                this.exec = xn.Attributes["exec"].InnerText;
            }
            // The default executable is the shortcut named after the app in the shortcut folder,
            // e.g. "Notas" gives that folder plus "Notas.lnk". It is kept only if the file exists,
            // so GetExec may return null.
            this.execDef = AppDB.GetInstance().GetLnkDir() + this.name + ".lnk";
            if (!File.Exists(this.execDef))
            {
                this.execDef = null;
            }
            if (xn.Attributes["params"] != null)
            {
                this.param = xn.Attributes["params"].InnerText;
            }
            if (xn.Attributes["category"] != null)
            {
                this.categories = xn.Attributes["category"].InnerText;
            }
            if (xn.Attributes["imported"] != null)
            {
                this.Imported = Boolean.Parse(xn.Attributes["imported"].InnerText);
            }
            if (xn.Attributes["icon"] != null)
            {
                this.icon = xn.Attributes["icon"].InnerText;
            }
            if (xn.Attributes["id"] != null)
            {
                this.Id = xn.Attributes["id"].InnerText;
            }
            else
            {
                this.Id = GenId();
            }
            //Update para cuando se añadan png = aplicaciones
            this.iconDef = AppDB.GetInstance().GetPngDir() + this.name + ".png";
            if (!File.Exists(this.iconDef))
            {
                this.iconDef = null;
            }
            // The title defaults to the name and is replaced only by an explicit title attribute.
            this.title = this.name;
            if (xn.Attributes["title"] != null)
            {
                this.title = xn.Attributes["title"].InnerText;
            }
        }

        /// <summary>
        /// Propiedad get/set de del atributo imported
        /// </summary>
        public bool Imported
        {
            get
            {
                return this.imported;
            }
            set
            {
                this.imported = value;
            }
        }

        /// <summary>
        /// Propiedad get/set del nombre de la aplicación
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                // Fills the default executable only while none is set. Unlike the XML constructor,
                // it does not check that the shortcut exists.
                if ((execDef == null) || (execDef.Length == 0))
                    execDef = AppDB.GetInstance().GetLnkDir() + value + ".lnk";
            }
        }

        /// <summary>
        /// Propiedad get/set del icono de la aplicación
        /// </summary>
        public string Icon
        {
            get
            {
                return this.icon;
            }
            set
            {
                this.icon = value;
                // Also replaces the default icon, so the png found at load time is lost. An empty
                // value leaves GetIcon returning that empty value.
                iconDef = value;
            }
        }

        /// <summary>
        /// Propiedad get/set del ejecutable de la aplicación
        /// </summary>
        public string Exec
        {
            get
            {
                return this.exec;
            }
            set
            {
                this.exec = value;
                // Null or empty values keep the previous default executable as the fallback.
                if ((value != null) && (value.Length > 0))
                    execDef = value;
            }
        }

        /// <summary>
        /// Propiedad get/set del título de la aplicación
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }

        /// <summary>
        /// Propiedad get/set del id de la aplicación
        /// </summary>
        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// Propiedad get/set de los parámetros de lanzamiento de la aplicación
        /// Pertenece al <see cref="App"/>
        /// </summary>
        public string Param
        {
            get
            {
                return this.param;
            }
            set
            {
                this.param = value;
            }
        }

        /// <summary>
        /// Propiedad get/set de las categorías de la aplicación
        /// </summary>
        public string Categories
        {
            get
            {
                return this.categories;
            }
            set
            {
                this.categories = value;
            }
        }

        /// <summary>
        /// Propiedad get/set de usado
        /// </summary>
        public bool Used
        {
            get
            {
                return this.used;
            }
            set
            {
                this.used = value;
            }
        }

        /// <summary>
        /// Comparación entre aplicaciones
        /// </summary>
        /// <param name="p">Objeto a comparar con esta instancia</param>
        /// <returns>Valor entero con la comparación</returns>
        /// <remarks>
        /// Valor negativo -> Si esta instancia es menor que el parámetro
        /// Cero -> Si esta instancia es igual que el parámetro
        /// Valor positivo -> Si esta instancia es mayor que el parámetro
        /// </remarks>
        public int CompareTo(object p)
        {
            // Orders by display text: the title, or the name when there is no title. A null
            // argument throws.
            return this.ToString().CompareTo(p.ToString());
        }

        /// <summary>
        /// Crea un nuevo nodo de aplicación
        /// </summary>
        /// <param name="fsi">Objeto FileSystemInfo de la aplicación</param>
        /// <param name="category">Categoría de la aplicación</param>
        /// <returns>Nodo XML de la aplicación</returns>
        public static XmlNode CreateNewAppNode(FileSystemInfo fsi, string category)
        {
            XmlDocument xd = new XmlDocument();
            XmlElement xe = xd.CreateElement("app");
            // The name is the file name minus its last extension, so "a.b.lnk" gives "a.b". A name
            // with no dot throws, because LastIndexOf returns -1.
            xe.SetAttribute("name", fsi.Name.Substring(0, fsi.Name.LastIndexOf(".")));
            xe.SetAttribute("category", category);
            xe.SetAttribute("exec", fsi.FullName);
            xe.SetAttribute("id", GenId());
            // Written explicitly here. CreateNewApp leaves it out and relies on the field default,
            // false.
            xe.SetAttribute("imported", "false");
            return xe;
        }

        /// <summary>
        /// Genera un identificador de nodo XML
        /// </summary>
        /// <returns>Identificador generado</returns>
        public static string GenId()
        {
            ASCIIEncoding enc = new ASCIIEncoding();
            byte[] data;
            lock (rd)
            {
                // Random is not thread-safe, hence the lock. The id is the Base64 of the ASCII
                // digits, so "0.5" becomes "MC41". Nothing checks that ids are unique.
                data = enc.GetBytes(rd.NextDouble().ToString());
            }
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Crea un nuevo objeto App a partir de un parametro FileSystemInfo
        /// </summary>
        /// <param name="fsi">El parametro de donde coger los datos de la App</param>
        /// <param name="category">Categoria donde se insertará la App</param>
        /// <returns>Objeto App relleno con los parámetros pasados</returns>
        public static App CreateNewApp(FileSystemInfo fsi, string category)
        {
            // Builds a detached node and goes through the XML constructor, so the shortcut and png
            // fallbacks are resolved the same way as for stored entries.
            XmlDocument xd = new XmlDocument();
            XmlElement xe = xd.CreateElement("app");
            xe.SetAttribute("name", fsi.Name.Substring(0, fsi.Name.LastIndexOf(".")));
            xe.SetAttribute("category", category);
            xe.SetAttribute("exec", fsi.FullName);
            xe.SetAttribute("id", GenId());
            return new App(xe);
        }

        /// <summary>
        /// Construcción de un nodo XML con los datos de la aplicación
        /// </summary>
        /// <param name="xd">Documento XML</param>
        /// <returns>Nodo XML con los datos de la App</returns>
        public XmlNode GetAppNode(XmlDocument xd)
        {
            XmlElement xe = xd.CreateElement("app");
            xe.SetAttribute("name", this.name);
            xe.SetAttribute("category", this.categories);
            // With no executable of its own, none is written, so the default shortcut still
            // applies after a reload.
            if (this.exec != null)
                xe.SetAttribute("exec", this.exec);
            xe.SetAttribute("icon", this.icon);
            xe.SetAttribute("params", this.param);
            xe.SetAttribute("title", this.title);
            // Boolean.ToString writes "True"/"False", which Boolean.Parse in the constructor reads
            // back.
            xe.SetAttribute("used", this.used.ToString());
            xe.SetAttribute("imported", this.Imported.ToString());
            xe.SetAttribute("id", this.Id);
            return xe;
        }

        public string GetName()
        {
            return this.name;
        }

        public string GetExecNoDef()
        {
            return this.exec;
        }

        public string GetExec()
        {
            // Only null falls back to the default. An empty executable is returned as is, unlike
            // GetIcon, which also checks length.
            if (this.exec != null)
                return this.exec;
            else
                return this.execDef;
        }

        public string GetParams()
        {
            return this.param;
        }

        public string GetIconNoDef()
        {
            return this.icon;
        }

        public string GetIcon()
        {
            if ((this.icon != null) && (this.icon.Length > 0))
                return this.icon;
            else
                return this.iconDef;
        }

        public string[] GetCategories()
        {
            // "all" is always first, so the default categories give {"all","all"}. Null or empty
            // categories give {"all",""}. Duplicates and empty entries are not removed.
            string lista = "all," + this.categories;
            return lista.Split(new char[] { ',' });
        }

        public string GetPlainCategories()
        {
             return this.categories;
        }

        /// <summary>
        /// Construye un nodo XML a partir de los datos de una aplicación
        /// </summary>
        /// <param name="Width">Ancho del icono</param>
        /// <param name="Height">Alto del icono</param>
        /// <return>Nodo XML de la aplicación</return>
        public XmlElement GetXML(XmlDocument xd, int Width, int Height)
        {
            XmlElement xe = xd.CreateElement("icon");
            // A zero width or height leaves that attribute out.
            if (Width != 0)
                xe.SetAttribute("width", Width.ToString());
            if (Height != 0)
                xe.SetAttribute("height", Height.ToString());
            xe.SetAttribute("exec", this.GetExec());
            // Shows the title, not the internal name.
            xe.SetAttribute("name", this.title);
            xe.SetAttribute("id", this.id);
            xe.SetAttribute("params", this.GetParams());
            // Only written when an icon, explicit or default, is resolved.
            if (this.GetIcon() != null)
                xe.SetAttribute("path", this.GetIcon());
            return xe;
        }

        public XmlElement GetXML(int Width, int Height)
        {
            // The element belongs to this new document. It must be imported before it can be
            // inserted into another document.
            XmlDocument xd = new XmlDocument();
            return this.GetXML(xd,Width,Height);

        }

        public override string ToString()
        {
            if (this.title != null)
            {
                return this.title;
            }
            return this.name;
        }

    }
}
