/*
 * Three color targets: foreground, background and text marker.
 */
namespace Calendar1.Windows
  {
  public enum ColorBoxKind { ForeGround, Background, Textmarker }
  }
