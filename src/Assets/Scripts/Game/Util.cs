using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

// This is just a collection of usefull utility functions

public class Util
{
    // Recursively go through and find all children GameObjects of the root.  Then return that list
    public static List<GameObject> AllChildren(GameObject go)
    {
        // Depth-first: each child is followed by all of its descendants. The root itself is never
        // included, and a childless root gives an empty list.
        List<GameObject> returnList = new List<GameObject>();

        foreach (Transform t in go.transform)
        {
            returnList.Add(t.gameObject);

            List<GameObject> children = AllChildren(t.gameObject);
            for (int i = 0; i < children.Count; ++i)
            {
                returnList.Add(children[i]);
            }
        }

        return returnList;
    }

    // Does the same thing as Int.Parse, but much faster... but only works on positive numbers.
    public static int IntParseFast(string value)
    {
        // No sign or digit check. Each character is folded in as (code - 48), so "123" builds
        // ((0*10+1)*10+2)*10+3 = 123, and an empty string gives 0. Long inputs overflow silently.
        int rv = 0;
        for (int i = 0; i < value.Length; ++i)
        {
            char letter = value[i];
            rv = (10 * rv) + (letter - 48);
        }

        return rv;
    }

    public static FixedPoint NormalizeAngle(FixedPoint angle)
    {
        angle = angle % 360;

        // A negative remainder is lifted into range, e.g. -90 becomes 270, so results lie in [0,
        // 360).
        if (angle < 0)
        {
            angle += 360;
        }

        return angle;
    }

    public static FixedPoint AngleBetweenPoints(FVector2 start, FVector2 end)
    {
        FVector2 diff = end - start;
        // Degrees counterclockwise from +x. Atan2 can return negative angles, so callers
        // normalize: (0,0) to (0,-1) gives -90.
        return FixedPoint.Atan2(diff.y, diff.x) * FixedPoint.Rad2Deg;
    }
        
    public static FVector2 PointOnCircle(FVector2 origin, FixedPoint angle, FixedPoint radius)
    {
        FVector2 point = new FVector2();

        // 0 degrees points along +x and 90 along +y, matching AngleBetweenPoints.
        angle = angle * FixedPoint.Deg2Rad;
        point.x = origin.x + (radius * FixedPoint.Cos(angle));
        point.y = origin.y + (radius * FixedPoint.Sin(angle));

        return point;
    }

    public static FVector2 ClosestCardinalDirectionFromAngle(FixedPoint angle)
    {
        angle = Util.NormalizeAngle(angle);

        FVector2 dir;
        // Boundaries belong to the lower quadrant: 45 is right, 135 is up, 225 is left, and
        // exactly 315 falls through to down.
        if (angle > 315 || angle <= 45)
        {
            dir = FVector2.right;
        }
        else if (angle > 45 && angle <= 135)
        {
            dir = FVector2.up;
        }
        else if (angle > 135 && angle <= 225)
        {
            dir = FVector2.left;
        }
        else
        {
            dir = FVector2.down;
        }

        return dir;
    }

    /// <summary>
    /// Converts our FVector2 into an Euler angle. It is currently lossy and only supports four facings. 
    /// </summary>
    /// <param name="facing"></param>
    /// <returns></returns>
    public static Vector3 ConvertFacingToEulerAngles(FVector2 facing)
    {
        if(facing == FVector2.right)
        {
            return new Vector3(0, 0, 0);
        }
        else if(facing == FVector2.up)
        {
            return new Vector3(0, 0, 90);
        }
        else if(facing == FVector2.left)
        {
            return new Vector3(180, 0, 180);
        }
        else if(facing == FVector2.down)
        {
            return new Vector3(0, 180, 270);
        }
        else
        {
            // Anything that is not exactly one of the four unit directions gets the same rotation
            // as right.
            return new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Checks in the direction of the facing for the end of the pathable tile list. If it is currently at 14,4 and the last pathable tile is 21,4, return the point near 20, 4
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="facing"></param>
    /// <returns></returns>
    public static FixedPoint DistanceToLastPathablePointAlongLine(GridCoords startPos, FVector2 facing)
    {
        // The start cell itself is never tested. Counts pathable cells stepped over before the
        // first blocked or off-grid cell. From 14,4 facing right, with 15..21 pathable and 22
        // blocked, this returns 7. Facing must be non-zero or the walk never leaves the start.
        Grid grid = Grid.Get();
        GridCoords currentDirection = (GridCoords)facing;
        GridCoords currentPos = startPos;
        FixedPoint deltaForward = 0;

        while (true)
        {
            currentPos += currentDirection;
            deltaForward += 1;
            if (grid.GroundPathingAllowed(currentPos) == false)
            {
                return deltaForward - 1;
            }
        }
    }

    /// <summary>
    /// Given a vector, transform it to the correct facing. Facing is a unit vector (one of up, down, left, right).
    /// </summary>
    /// <param name="facing"></param>
    /// <returns></returns>
    public static FVector2 RotateVectorBasedOnFacing(FVector2 v, FVector2 facing)
    {
        // Rotates v counterclockwise by 0, 90, 180 or 270 degrees for right, up, left, down. For
        // example, (1,0) facing up becomes (0,1). Any other facing returns v unchanged.
        if (facing == FVector2.right)
        {
            return v;
        } 
        else if (facing == FVector2.up)
        {
            return new FVector2(-v.y, v.x);
        }
        else if (facing == FVector2.left)
        {
            return new FVector2(-v.x, -v.y);
        }
        else if (facing == FVector2.down)
        {
            return new FVector2(v.y, -v.x);
        }

        return v;
    }

    //Returns a time stamp in hours, minutes and seconds
    public static string FormatTimestamp(float timeInSeconds)
    {
        // Hours are neither padded nor wrapped. 3725.9 seconds floors to 3725 and gives "1:02:05".
        int s = Mathf.FloorToInt(timeInSeconds);
        int remainderSeconds, remainderMinutes, hours;
        string time = string.Empty;

        remainderSeconds = s % 60;
        s -= remainderSeconds;
        int minutesSeconds = s / 60;

        remainderMinutes = minutesSeconds % 60;
        minutesSeconds -= remainderMinutes;
        hours = minutesSeconds / 60;

        time += hours.ToString();
        time += ":";

        if (remainderMinutes < 10)
        {
            time = time + "0" + remainderMinutes.ToString();
        }
        else if (remainderMinutes == 0)
        {
            time += "00";
        }
        else
        {
            time += remainderMinutes.ToString();
        }

        time += ":";
        if (remainderSeconds < 10)
        {
            time = time + "0" + remainderSeconds.ToString();
        }
        else
        {
            time += remainderSeconds.ToString();
        }

        return time;
    }

    /// <summary>
    /// Given three FixedPoints, attempt to solve via the quadratic equation. Returns an FVector2 with each of the two roots. Returns NULL if there are no answers. 
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="c"></param>
    /// <returns></returns>
    public static FVector2 QuadraticFormula(FixedPoint a, FixedPoint b, FixedPoint c)
    {
        // a must be non-zero, since 1/(2a) is taken unguarded. With a > 0 the x root is the larger
        // one. FVector2 is returned as null rather than zeroed when the discriminant is negative.
        FixedPoint discrim = (b * b) - (4 * a * c);
        if (discrim >= FixedPoint.zero)
        {
            FixedPoint discrimRoot = discrim.Sqrt();
            FixedPoint oneOverTwoA = 1 / (2 * a);
            return new FVector2((-b + discrimRoot) * oneOverTwoA, (-b - discrimRoot) * oneOverTwoA);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns true if the provided circles intersect. Takes in the previous and current positions in that order, to ensure that the circles can't pass through each other
    /// </summary>
    /// <param name="radiusA"></param>
    /// <param name="previousPosA"></param>
    /// <param name="currentPosA"></param>
    /// <param name="radiusB"></param>
    /// <param name="previousPosB"></param>
    /// <param name="currentPosB"></param>
    /// <returns></returns>
    public static bool CircleCircleSweepTest(FixedPoint radiusA, FVector2 previousPosA, FVector2 currentPosA, FixedPoint radiusB, FVector2 previousPosB, FVector2 currentPosB)
    {
        // Works in A's frame. B starts at offset c and moves by qS over the step, and contact is
        // solved as |c + t*qS|^2 = (rA + rB)^2 for t in [0, 1]. Example: radii summing to 2, c =
        // (5,0), qS = (-4,0) gives 16t^2 - 40t + 21 = 0, roots 1.75 and 0.75, so the circles meet
        // this step.
        FVector2 a = currentPosA - previousPosA;
        FVector2 b = currentPosB - previousPosB;
        FVector2 c = previousPosB - previousPosA;
        FVector2 qS = b - a;
        FixedPoint rMax = radiusA + radiusB;
        FixedPoint sDotM = FVector2.DotProduct(qS, qS);
        FixedPoint twoSDotV = 2 * FVector2.DotProduct(qS, c);
        FixedPoint vDotV = FVector2.DotProduct(c, c) - (rMax * rMax);

        // Already touching or overlapping at the previous positions; no solve needed.
        if (vDotV <= FixedPoint.zero)
        {
            return true;
        }

        // No relative motion and not touching means they never meet. This check also keeps
        // QuadraticFormula from dividing by zero.
        if (sDotM == FixedPoint.zero)
        {
            return false;
        }

        FVector2 result = QuadraticFormula(sDotM, twoSDotV, vDotV);
        if (result != null)
        {
            if ((result.x >= FixedPoint.zero && result.x <= 1) || (result.y >= FixedPoint.zero && result.y <= 1))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true if there is an intersection between these two AABBs
    /// </summary>
    /// <param name="boxAMin"></param>
    /// <param name="boxAMax"></param>
    /// <param name="boxBMin"></param>
    /// <param name="boxBMax"></param>
    /// <returns></returns>
    public static bool AABBIntersectionTest(FVector2 boxAMin, FVector2 boxAMax, FVector2 boxBMin, FVector2 boxBMax)
    {
        // Comparisons are strict, so boxes that only share an edge or corner count as
        // intersecting. Each min must be <= its max.
        if (boxAMax.x < boxBMin.x) { return false; }
        if (boxAMin.x > boxBMax.x) { return false; }
        if (boxAMax.y < boxBMin.y) { return false; }
        if (boxAMin.y > boxBMax.y) { return false; }
        return true;
    }

    /// <summary>
    /// Tests to see if the smaller box is entirely contained within the bigger box
    /// </summary>
    /// <param name="smallBoxMin"></param>
    /// <param name="smallBoxMax"></param>
    /// <param name="bigBoxMin"></param>
    /// <param name="bigBoxMax"></param>
    /// <returns></returns>
    public static bool AABBIsInsideAABB(FVector2 smallBoxMin, FVector2 smallBoxMax, FVector2 bigBoxMin, FVector2 bigBoxMax)
    {
        // A small box sharing an edge with the big box still counts as inside.
        if (smallBoxMin.x < bigBoxMin.x) { return false; }
        if (smallBoxMin.y < bigBoxMin.y) { return false; }
        if (smallBoxMax.x > bigBoxMax.x) { return false; }
        if (smallBoxMax.y > bigBoxMax.y) { return false; }
        return true;
    }

    /// <summary>
    /// Returns whether the circle provided intersects with the provided box, correctly resolving cases where the circle is contained within the box.
    /// </summary>
    /// <param name="circlePosition"></param>
    /// <param name="circleRadius"></param>
    /// <param name="boxMin"></param>
    /// <param name="boxMax"></param>
    /// <returns></returns>
    public static bool CircleIntersectsWithAABB(FVector2 circlePosition, FixedPoint circleRadius, FVector2 boxMin, FVector2 boxMax)
    {
        FVector2 iP = circlePosition.Copy();
        // Clamping yields the box point nearest the circle centre. A centre inside the box clamps
        // to itself, distance 0, which is how the contained case returns true.
        iP.x = FixedPoint.Clamp(iP.x, boxMin.x, boxMax.x);
        iP.y = FixedPoint.Clamp(iP.y, boxMin.y, boxMax.y);

        if(FVector2.Distance(iP, circlePosition) <= circleRadius)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns whether the point provided is between the two points that make up the line
    /// </summary>
    /// <param name="linePointA"></param>
    /// <param name="linePointB"></param>
    /// <param name="testPoint"></param>
    /// <returns></returns>
    public static bool PointOnLineIsBetween2Points(FVector2 linePointA, FVector2 linePointB, FVector2 testPoint)
    {
        // Only a bounding-range check on x and y, endpoints inclusive. It does not test that the
        // point lies on the line, so callers pass points already on it.
        if (linePointA.x < linePointB.x)
        {
            if (testPoint.x < linePointA.x || testPoint.x > linePointB.x)
            {
                return false;
            }
        }
        else
        {
            if (testPoint.x < linePointB.x || testPoint.x > linePointA.x)
            {
                return false;
            }
        }

        if (linePointA.y < linePointB.y)
        {
            if (testPoint.y < linePointA.y || testPoint.y > linePointB.y)
            {
                return false;
            }
        }
        else
        {
            if (testPoint.y < linePointB.y || testPoint.y > linePointA.y)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Given an arbitrary quad and a point, returns whether or not the point lies within the quad
    /// </summary>
    /// <param name="point"></param>
    /// <param name="boxA"></param>
    /// <param name="boxB"></param>
    /// <param name="boxC"></param>
    /// <param name="boxD"></param>
    /// <returns></returns>
    public static bool PointIsInArbitraryBox(FVector2 point, FVector2 boxA, FVector2 boxB, FVector2 boxC, FVector2 boxD)
    {
        // The point is inside when its offset from A projects onto AB and onto AD within [0,
        // |edge|^2] each. AB and AD must therefore be the two edges leaving corner A.
        FVector2 AM = point - boxA;
        FVector2 AB = boxB - boxA;
        FVector2 AD = boxD - boxA;

        FixedPoint abAM = FVector2.DotProduct(AM, AB);
        FixedPoint ab2 = FVector2.DotProduct(AB, AB);

        FixedPoint adAM = FVector2.DotProduct(AM, AD);
        FixedPoint ad2 = FVector2.DotProduct(AD, AD);

        if (0 <= abAM && abAM <= ab2 && 0 <= adAM && adAM <= ad2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Given a circle position, radius and two points, returns whether or not the line between the two points intersects
    /// </summary>
    /// <param name="circlePoint"></param>
    /// <param name="circleRadius"></param>
    /// <param name="point1"></param>
    /// <param name="point2"></param>
    /// <returns></returns>
    public static bool LineIntersectsCircle(FVector2 circlePoint, FixedPoint circleRadius, FVector2 point1, FVector2 point2)
    {
        FixedPoint circlePointTestX = circlePoint.x;
        FixedPoint circlePointTestY = circlePoint.y;
        FixedPoint point2TestX = point2.x - point1.x;
        FixedPoint point2TestY = point2.y - point1.y;
        // Segment as point1 + t*d with d = point2 - point1. Substituting into the circle gives
        // dr2*t^2 + linearTerm*t + constantTerm = 0.
        FixedPoint dr2 = (point2TestX * point2TestX) + (point2TestY * point2TestY);
        FixedPoint linearTerm = 2 * ((point2TestX * (point1.x - circlePointTestX)) + (point2TestY * (point1.y - circlePointTestY)));
        FixedPoint constantTerm = ((point1.x - circlePointTestX) * (point1.x - circlePointTestX)) + ((point1.y - circlePointTestY) * (point1.y - circlePointTestY)) - (circleRadius * circleRadius);
        FixedPoint disc = (linearTerm * linearTerm) - (4 * dr2 * constantTerm);

        // If the discriminant < 0, no intersection...
        if (disc < 0 || dr2 <= 0)
        {
            // dr2 <= 0 means the two points coincide; returning here avoids dividing by zero
            // below.
            return false;
        }
        // else if == 0, tangent
        else if (disc == 0)
        {
            FixedPoint t = -linearTerm / (2 * dr2);
            FVector2 intersectionPoint = new FVector2(point1.x + (t * point2TestX), point1.y + (t * point2TestY));
            if (PointOnLineIsBetween2Points(point1, point2, intersectionPoint))
            {
                return true;
            }
        }
        else
        {
            // Either crossing counts only if it falls between the endpoints. A segment lying
            // wholly inside the circle has both crossings past its ends and returns false.
            FixedPoint t = (-linearTerm + disc.Sqrt()) / (2 * dr2);
            FVector2 intersectionPoint = new FVector2(point1.x + (t * point2TestX), point1.y + (t * point2TestY));
            if (PointOnLineIsBetween2Points(point1, point2, intersectionPoint))
            {
                return true;
            }

            t = (-linearTerm - disc.Sqrt()) / (2 * dr2);
            intersectionPoint = new FVector2(point1.x + (t * point2TestX), point1.y + (t * point2TestY));
            if (PointOnLineIsBetween2Points(point1, point2, intersectionPoint))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Tests whether a circle intersects with an arbitrary quad
    /// </summary>
    /// <param name="circlePoint"></param>
    /// <param name="circleRadius"></param>
    /// <param name="boxA"></param>
    /// <param name="boxB"></param>
    /// <param name="boxC"></param>
    /// <param name="boxD"></param>
    /// <returns></returns>
    public static bool CircleIntersectsWithArbitraryBox(FVector2 circlePoint, FixedPoint circleRadius, FVector2 boxA, FVector2 boxB, FVector2 boxC, FVector2 boxD)
    {
        // Centre inside first, then each edge in turn. The corners must be given in order around
        // the quad so that A-B, B-C, C-D, D-A are its sides.
        return (PointIsInArbitraryBox(circlePoint, boxA, boxB, boxC, boxD) ||
            LineIntersectsCircle(circlePoint, circleRadius, boxA, boxB) ||
            LineIntersectsCircle(circlePoint, circleRadius, boxB, boxC) ||
            LineIntersectsCircle(circlePoint, circleRadius, boxC, boxD) ||
            LineIntersectsCircle(circlePoint, circleRadius, boxD, boxA));
    }

    /// <summary>
    /// Generates a list of grid coords that represent the direction changing points of the path
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static List<GridCoords> GeneratePathWaypoints(Pathing path)
    {
        // m_path must hold at least one cell. A one-cell path yields that cell twice.
        List<GridCoords> list = new List<GridCoords>();

        list.Add(path.m_path[0]);

        GridCoords oldMarker = path.m_path[0];
        GridCoords newMarker = path.m_path[0];

        for (int i = 1; i < path.m_path.Count; i++)
        {
            GridCoords currentCoord = path.m_path[i];
            GridCoords facing = currentCoord - oldMarker;

            // A step differing from the last marker on both axes means the path turned at the
            // previous cell. For (0,0),(1,0),(2,0),(2,1), reaching (2,1) from marker (0,0) adds
            // (2,0), and the result is (0,0),(2,0),(2,1).
            if (facing.x != 0 && facing.y != 0)
            {
                list.Add(newMarker);
                oldMarker = newMarker;
            }

            newMarker = currentCoord;
        }

        list.Add(path.m_path[path.m_path.Count - 1]);

        return list;
    }

    /// <summary>
    /// Given a list of grid coordinate waypoints and an offset, generate a list of cardinal world space coordinates
    /// </summary>
    /// <param name="waypointList"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public static List<FVector2> ComputePathList(List<GridCoords> waypointList, FVector2 offset)
    {
        Grid grid = Grid.Get();
        List<FVector2> vectorList = new List<FVector2>();

        // Fewer than two waypoints gives no direction to offset along, so the list is empty.
        if (waypointList.Count < 2)
        {
            return vectorList;
        }

        FVector2 cardinalOffsetCurrentPosition;
        FVector2 cardinalOffsetLast, cardinalOffsetCurrent, cardinalOffsetNext, directionToNext, cardinalOffsetEvaluate;

        // Our path offset is relative to up being the direction of the path. The below vector represents a vertical offset only.
        FVector2 directionBasedOffset = new FVector2(FixedPoint.zero, offset.y);

        // Create our final offsetted waypoint list by walking through the intitial waypoints and the least two offsetted points, and compute an
        // offsetted point from the current point, relative to the vector between the next two points. 
        cardinalOffsetCurrent = grid.WorldPositionForCenterOfGridBox(waypointList[0]);
        cardinalOffsetNext = grid.WorldPositionForCenterOfGridBox(waypointList[1]);

        // Initial filler coordinate - trim is the direction computed from the non-offsetted waypoints that will eventually be inserted into the list.
        FVector2 trim = ClosestCardinalDirectionFromAngle(AngleBetweenPoints(cardinalOffsetCurrent, cardinalOffsetNext));
        FVector2 cardinalOffsetLastModified = cardinalOffsetCurrent;
        cardinalOffsetLastModified += RotateVectorBasedOnFacing(offset, trim);

        vectorList.Add(cardinalOffsetLastModified);

        for (int i = 1; i < waypointList.Count - 1; i++)
        {
            // Move our test values along a notch in the list
            cardinalOffsetLast = cardinalOffsetCurrent;
            cardinalOffsetCurrent = cardinalOffsetNext;
            cardinalOffsetNext = grid.WorldPositionForCenterOfGridBox(waypointList[i + 1]);

            // Use the position between the last two points to create a vector, rotate that vector to the same facing as the incoming position from the position behind it.
            // This makes sure that the path doesn't try and wrap itself around each corner, instead shifting gracefully through the corner.
            trim = ClosestCardinalDirectionFromAngle(AngleBetweenPoints(cardinalOffsetLast, cardinalOffsetCurrent));
            cardinalOffsetCurrentPosition = new FVector2(cardinalOffsetCurrent.x, cardinalOffsetCurrent.y);
            cardinalOffsetCurrentPosition.FastAdd(RotateVectorBasedOnFacing(directionBasedOffset, trim));

            bool subtractOffset = true;

            // Determine which way the offset negative/positive axis should be based upon the angle between the next two points.
            FVector2 testB = (cardinalOffsetNext - cardinalOffsetCurrent);
            if (testB.x > 0)
            {
                subtractOffset = false;
            }
            else if (testB.x < 0)
            {
                subtractOffset = true;
            }
            else
            {
                // Zero x change means the next leg is vertical. If the next waypoint shares this
                // position, subtractOffset keeps its default of true.
                if (testB.y > 0)
                {
                    subtractOffset = true;
                }
                else if (testB.y < 0)
                {
                    subtractOffset = false;
                }
            }

            // Again need to reverse our offset if were moving in the opposite direction
            if (trim == FVector2.left || trim == FVector2.down)
            {
                subtractOffset = !subtractOffset;
            }

            // Shifts the corner along the incoming leg by offset.y, forward or back depending on
            // which way the next leg turns.
            FVector2 offsetDirection = trim * directionBasedOffset.y;

            if (subtractOffset)
            {
                cardinalOffsetCurrentPosition.FastSubtract(offsetDirection);
            }
            else
            {
                cardinalOffsetCurrentPosition.FastAdd(offsetDirection);
            }

            // Add the position into our list
            vectorList.Add(cardinalOffsetCurrentPosition);
        }

        // Repeat the first step, we only want to generate our final point based on the last computed facing direction.
        cardinalOffsetLast = grid.WorldPositionForCenterOfGridBox(waypointList[waypointList.Count - 1]);
        cardinalOffsetCurrent = grid.WorldPositionForCenterOfGridBox(waypointList[waypointList.Count - 2]);

        trim = ClosestCardinalDirectionFromAngle(AngleBetweenPoints(cardinalOffsetCurrent, cardinalOffsetLast));
        cardinalOffsetEvaluate = cardinalOffsetLast;
        cardinalOffsetEvaluate.FastAdd(RotateVectorBasedOnFacing(directionBasedOffset, trim));

        vectorList.Add(cardinalOffsetEvaluate);

        return vectorList;
    }

    public static int StateIndexForSpecificState(ProtoClasses.SaveGameProto save, int dayNum, bool isDay)
    {
        // First match in list order; -1 when no state has that day and day/night flag.
        for (int i = 0; i < save.m_gameStates.Count; i++)
        {
            if (save.m_gameStates[i].m_currentDay == dayNum && save.m_gameStates[i].m_isDay == isDay)
            {
                return i;
            }
        }

        return -1;
    }

    public static string CurrentTimeStampForFileName()
    {
        DateTime dt = DateTime.Now;
        string time = dt.ToLongTimeString();
        // Colons are replaced because they are not allowed in file names on Windows.
        // ToLongTimeString follows the current culture, so the rest of the format varies. Month
        // and day are not zero-padded.
        time = time.Replace(":", ".");
        return (dt.Year.ToString() + "." + dt.Month.ToString() + "." + dt.Day.ToString()) + " - " + time;
    }
        
    public static string GenerateSaveFileName(bool hashUserName)
    {
        string mapName = SceneManager.GetActiveScene().name;
        if (GameSystem.Get().m_hardMode)
        {
            mapName += " Hard";
        }
        string userName = System.Environment.UserName;
        if (hashUserName)
        {
            // With hashUserName the OS account name is replaced by PlayerProgress.GetUserID().
            userName = PlayerProgress.GetUserID();
        }
        return CurrentTimeStampForFileName() + " - " + mapName + " - " + userName;
    }

    /// <summary>
    /// Converts a percent value (0 to 1 inclusive) to a decibel value
    /// </summary>
    /// <param name="percent"></param>
    /// <returns></returns>
    public static float PercentToDB(float percent)
    {
        // 20*log10 maps 1 to 0 dB and 0.5 to about -6 dB. 0 gives negative infinity, which the
        // outer clamp pins to -80.
        percent = Mathf.Clamp(percent, 0, 1);
        return Mathf.Clamp(20 * Mathf.Log10(percent), -80.0f, 0.0f);
    }

    public static string Encrypt(string text, string key, out string iv)
    {
        // Encoding.Default differs between platforms, so text must be decrypted with the same
        // encoding it was encrypted with.
        byte[] buffer = Encoding.Default.GetBytes(text);
        // A fresh 32-byte IV per call, matching the 256-bit block. It is returned as base64 and
        // must be stored with the ciphertext.
        byte[] ivBytes = RandomNumberGenerator.GetBytes(32);
        iv = Convert.ToBase64String(ivBytes);

        return Convert.ToBase64String(Rijndael256(true, key, ivBytes, buffer));
    }

    public static string EncryptWithExistingIV(string text, string key, string iv)
    {
        byte[] buffer = Encoding.Default.GetBytes(text);

        // Reusing an IV means the same key and text always produce the same ciphertext.
        return Convert.ToBase64String(Rijndael256(true, key, Convert.FromBase64String(iv), buffer));
    }

    public static string Decrypt(string text, string key, string iv)
    {
        // A wrong key or IV normally fails the PKCS7 padding check in DoFinal and throws rather
        // than returning garbage.
        byte[] decrypted = Rijndael256(false, key, Convert.FromBase64String(iv), Convert.FromBase64String(text));
        
        return System.Text.Encoding.Default.GetString(decrypted, 0, decrypted.Length);
    }

    // Rijndael with a 256-bit block, CBC, PKCS7: .NET's RijndaelManaged only takes 128-bit blocks
    static byte[] Rijndael256(bool encrypt, string key, byte[] iv, byte[] input)
    {
        PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
        // key is base64 and must decode to a key length Rijndael accepts. iv must decode to
        // exactly 32 bytes.
        cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(Convert.FromBase64String(key)), iv));
        return cipher.DoFinal(input);
    }

    public static string GenerateKey()
    {
        Rijndael myRijndael = Rijndael.Create();
        myRijndael.GenerateKey();
        // Returned as base64, the form Rijndael256 expects for its key argument.
        string key = Convert.ToBase64String(myRijndael.Key);
        return key;
    }

    public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
    {
        DirectoryInfo dir = new DirectoryInfo(sourceDirName);
        DirectoryInfo[] dirs = dir.GetDirectories();

        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
        }

        if (destDirName != string.Empty && !Directory.Exists(destDirName))
        {
            Directory.CreateDirectory(destDirName);
        }

        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
        {
            string temppath = Path.Combine(destDirName, file.Name);
            // overwrite is false, so an existing file at the destination throws IOException and
            // stops the copy part-way.
            file.CopyTo(temppath, false);
        }

        if (copySubDirs)
        {
            foreach (DirectoryInfo subdir in dirs)
            {
                // Each subdirectory is copied into a same-named folder under the destination,
                // recursively.
                string temppath = Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, temppath, copySubDirs);
            }
        }
    }
}
