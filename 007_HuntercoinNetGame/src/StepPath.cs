using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public sealed partial class StepPath {
  /// <summary>
  /// A route point with a 48 by 48 tile rectangle centred on its coordinate.
  /// </summary>
  public sealed class PathPoint {
    private Rectangle tileRectangle;

    private Vector2 pointCoordinate;

    private bool wayPoint;

    public Rectangle TileRectangle {
      get {
        return tileRectangle;
      }

      private set {
        tileRectangle = value;
      }
    }

    public Vector2 coordinate {
      get {
        return pointCoordinate;
      }

      private set {
        pointCoordinate = value;
      }
    }

    public bool isWayPoint {
      get {
        return wayPoint;
      }

      private set {
        wayPoint = value;
      }
    }

    public PathPoint(Vector2 c, bool h) {
      coordinate = c;
      isWayPoint = h;
      // Coordinates are truncated to int before offsetting by 24, half the tile size.
      TileRectangle = new Rectangle((int) c.X - 24, (int) c.Y - 24, 48, 48);
    }
  }

  /// <summary>
  /// Screen keeps the points as given, so the behaviour service's Normal paths stay in grid cells,
  /// as the SDK reads them. The drawn paths (Road, NormalFilledCell, StartInStandardVersion) are
  /// grid cells that AddPoint turns into the pixel positions of cell centres.
  /// </summary>
  public enum PathMode {
    Screen,
    Normal = Screen,
    Road,
    NormalFilledCell = Road,
    StartInStandardVersion = Road
  }

  private System.Collections.Generic.List<StepPath.PathPoint> points;

  private StepPath.PathMode type;

  public System.Collections.Generic.List<StepPath.PathPoint> Points {
    get {
      return points;
    }

    private set {
      points = value;
    }
  }

  /// <summary>
  /// Counts steps between points, so an empty path gives -1 and a single point gives 0.
  /// </summary>
  public int PathLength {
    get {
      return Points.Count - 1;
    }
  }

  public StepPath.PathMode Type {
    get {
      return type;
    }

    private set {
      type = value;
    }
  }

  public StepPath(StepPath.PathMode c) {
    Points = new System.Collections.Generic.List<StepPath.PathPoint>();
    Type = c;
  }

  /// <summary>
  /// Screen-mode paths keep the given position; other modes convert it through the grid's
  /// ScaleToPosition first.
  /// </summary>
  public void AddPoint(HuntGrid c, Vector2 h, bool p) {
    if (Type == StepPath.PathMode.Screen) {
      Points.Add(new StepPath.PathPoint(h, p));
      return;
    }
    Points.Add(new StepPath.PathPoint(c.ScaleToPosition(h, true), p));
  }
}
