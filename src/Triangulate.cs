/*
 * Splits a simple polygon, given as points in order, into triangles by ear clipping, using only x
 * and y. Points returns a flat array of index triples into the input list. Area picks the winding,
 * Snip tests whether three consecutive vertices form an ear that can be cut off, and
 * InsideTriangle tests whether a point lies inside a triangle. Fewer than three points give an
 * empty array.
 */
using System.Collections.Generic;
using UnityEngine;
public static class Triangulate{public static int[] Points(List<Vector3> points)
{

var triList = new List<int>();

int n = points.Count;
if (n < 3)
return triList.ToArray();


// V maps each position in the shrinking polygon to an index in the input list, in
// counter-clockwise order.
int[] V = new int[n];

/* we want a counter-clockwise polygon in V */
if (0.0f < Area(points))
	for (var v = 0; v < n; v++)
	V[v]=v;
else
	for (var v = 0; v < n; v++)
	V[v]= (n - 1) - v;

int nv = n;
// If 2*nv attempts pass without an ear being cut, the triangles found so far are returned.
int count = 2 * nv;
int m =0;
for (int v = nv - 1; nv > 2; )
{

/* if we loop, it is probably a non-planar polygon. */
if (count-- <= 0)
	return triList.ToArray();

/* three consecutive vertices in current polygon, <u,v,w> */
int u = v;
// The indices wrap around. With nv 4 and v 3, u becomes 3, v becomes 0 and w becomes 1.
if (nv <= u) u = 0;/* previous */
v = u+1;
if (nv <= v) v = 0;/* new v    */
int w = v+1;
if (nv <= w) w = 0;/* next     */

if (Snip(points,u,v,w,nv,V))
{
int b = V[u];
int c = V[v];
int d = V[w];

triList.Add(b);
triList.Add(c);
triList.Add(d);

     	m++;

/* remove v from remaining polygon */
int s = v;
// Shifts the later entries left by one to remove v.
for (var t = v + 1; t < nv; t++,s++)
	V[s]=V[t];

nv--;

/* resest error detection counter */
count = 2 * nv;
}
}
// Reversing the flat list reverses the triangle order and flips each triple's winding.
triList.Reverse();

return triList.ToArray();
}


private static float Area (List<Vector3> points)
{
int n = points.Count;
float A = 0.0f;
// Shoelace formula. The square (0,0),(1,0),(1,1),(0,1) sums to 2, giving +1, which means
// counter-clockwise.
for(int p=n-1,q=0; q<n; p=q++)
{
Vector3 pval = points[p];
Vector3 qval = points[q];
	A += pval.x*qval.y - qval.x*pval.y;
}
return (A*0.5f);

}
private static bool Snip(List<Vector3> points,int u,int v,int w,int n,int[] V)
{
int p;
Vector3 A = points[V[u]];
Vector3 B = points[V[v]];
Vector3 C = points[V[w]];

// The turn at B must be positive by more than Mathf.Epsilon. A reflex or collinear corner is not
// an ear.
if ( Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))) )
	return false;

for (p=0;p<n;p++)
{
if( (p == u) || (p == v) || (p == w) )
	continue;
Vector3 P = points[V[p]];
if (InsideTriangle(A,B,C,P))
	return false;
}

return true;
}
/// <summary>
/// The Vector3 arguments become Vector2, dropping z. All three cross products must be non-negative,
/// so a point lying on an edge also blocks the ear.
/// </summary>
private static bool  InsideTriangle (Vector2 A,Vector2 B,Vector2 C,Vector2 P)
{
float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
float cCROSSap, bCROSScp, aCROSSbp;

ax = C.x - B.x;  ay = C.y - B.y;
bx = A.x - C.x;  by = A.y - C.y;
cx = B.x - A.x;  cy = B.y - A.y;
apx = P.x - A.x;  apy = P.y - A.y;
bpx = P.x - B.x;  bpy = P.y - B.y;
cpx = P.x - C.x;  cpy = P.y - C.y;

aCROSSbp = ax*bpy - ay*bpx;
cCROSSap = cx*apy - cy*apx;
bCROSScp = bx*cpy - by*cpx;

return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
}
}
