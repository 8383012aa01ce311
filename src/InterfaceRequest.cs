using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
