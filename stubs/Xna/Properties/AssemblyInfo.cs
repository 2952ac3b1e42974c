// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): assembly attributes; the tests may reach the internal test hooks.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("RescueChopper.Tests")]
