/*
 * Supplies two frozen vector test images, a 4:3 one at 800 by 600 and a 16:9 one at 1600 by 900,
 * each a rectangle cut into eight coloured triangles meeting at its centre.
 */
using EvveVex;
using SM=System.Windows.Media;
using System.Windows;
using Common;

namespace DrateBex
{
       public static class TVImages
 {
  /// <summary>
  /// v0 to v8 are the corners, edge midpoints and centre on a 3 by 3 grid, with halves from integer
  /// division so odd sizes round down. Each edge is split at its midpoint and each half forms a
  /// triangle with the centre, going clockwise from the top left: red, blue, yellow, magenta, lime,
  /// orange, cyan, black.
  /// </summary>
  static SM.ImageSource Make(int w,int h)
  {
   Point v0=new Point(0,0);
   Point v1=new Point(w/2,0);
   Point v2=new Point(w,0);
   Point v3=new Point(0,h/2);
   Point v4=new Point(w/2,h/2);
   Point v5=new Point(w,h/2);
   Point v6=new Point(0,h);
   Point v7=new Point(w/2,h);
   Point v8=new Point(w,h);
   SM.DrawingGroup dg=new SM.DrawingGroup();
   dg.Children.Add(new SM.GeometryDrawing(SM.Brushes.Red   ,null,Geometries.MakeFilled(v0,v1,v4)));
   dg.Children.Add(new SM.GeometryDrawing(SM.Brushes.Blue  ,null,Geometries.MakeFilled(v1,v2,v4)));
   dg.Children.Add(new SM.GeometryDrawing(SM.Brushes.Yellow,null,Geometries.MakeFilled(v2,v5,v4)));
   dg.Children.Add(new SM.GeometryDrawing(SM.Brushes.Magenta,null,Geometries.MakeFilled(v5,v8,v4)));
   dg.Children.Add(new SM.GeometryDrawing(SM.Brushes.Lime,null,Geometries.MakeFilled(v8,v7,v4)));
   dg.Children.Add(new SM.GeometryDrawing(SM.Brushes.Orange,null,Geometries.MakeFilled(v7,v6,v4)));
   dg.Children.Add(new SM.GeometryDrawing(SM.Brushes.Cyan,null,Geometries.MakeFilled(v6,v3,v4)));
   dg.Children.Add(new SM.GeometryDrawing(SM.Brushes.Black,null,Geometries.MakeFilled(v3,v0,v4)));
   dg.Freeze();
   return new SM.DrawingImage(dg).Freezed();
  }

  public static SM.ImageSource Image4x3=Make(800,600);
  public static SM.ImageSource Image16x9=Make(1600,900);
 }
}
