/*
 * Stand-in for the native topology library "VisionAPI" that PritaDex.OM (CppOperationLayer,
 * CppOperationVertex, CppOpVertexManager, CppRing, CppSegment) calls through DllImport.
 *
 * It keeps what it is given and answers every query from that: an operation layer holds
 * vertices, segments (straight, or circle curves with a control vertex) and the rings (closed
 * faces) that the segments enclose. Drawing lines/rectangles, dragging, deleting, splitting,
 * mirroring and turning segments into arcs change the layer; after each change points closer
 * than the layer's tolerance are merged, segments are broken at crossings (when the layer was
 * created with bBreakSegs) and the rings are traced again from the planar graph. Rings and
 * segments that disappear stay allocated with their deleted flag set, since managed wrappers may
 * still hold them; the layer frees them when it is cleared or destroyed.
 *
 * Only the 68 functions the managed side imports are exported. bool in the managed signatures
 * marshals as a 4-byte int.
 */
#include <stdlib.h>
#include <string.h>
#include <math.h>

#define EXPORT __attribute__((visibility("default")))

typedef struct { float x, y; } FVec2;
typedef struct { double x, y; } GpcVertex;
typedef struct { int num_vertices; GpcVertex *vertex; } GpcVertexList;
typedef struct { int num_contours; int *hole; GpcVertexList *contour; } GpcPolygon;

typedef void (*ObserverFn)(int eventID);

/* Layer events, as CppOpVertexManager.OpeLayerEvent names them. */
enum { LE_PointRemove = 0x01, LE_SegmentRemove = 0x02, LE_RingRemove = 0x08, LE_PointAdd = 0x10,
       LE_SegmentAdd = 0x20, LE_RingAdd = 0x80, LE_PointMove = 0x100, LE_SegmentMove = 0x200,
       LE_RingMove = 0x800, LE_CurveUpdate = 0x1000 };

/* Operation modes, as CppOpVertexManager.EOpType names them. */
enum { OP_NONE = 0, OP_LINE_FIRST, OP_LINE_SECOND, OP_RECT_FIRST, OP_RECT_SECOND,
       OP_TURN_TO_CIRCLE_CURVE, OP_DRAGGING_POINT, OP_DRAGGING_SEGMENT };

#define DEFAULT_CURVE_SIDES 16

typedef struct PtrArray { void **items; int count, cap; } PtrArray;

typedef struct Vertex {
    int id;
    FVec2 pos;
    int isCtrl;
    PtrArray linked;              /* neighbour vertices, counter-clockwise from +x */
} Vertex;

typedef struct Segment {
    int id;
    Vertex *start, *end;
    Vertex *ctrl;                 /* control vertex of a circle curve, NULL when straight */
    int sides;
    FVec2 *points;                /* start .. end, 2 for a line, sides + 1 for a curve */
    int pointsNum;
    int deleted, dirty;
    int *ringIDs; int ringNum;
} Segment;

typedef struct Ring {
    int id;
    int *vertexIDs; int vertexNum;
    int *segIDs; int segNum;
    FVec2 *points; int pointsNum;
    GpcVertex *gpcVertices;       /* buffer handed out by GetRingGpcPolygon */
    GpcVertexList gpcList;
    int gpcHole;
    int deleted, dirty;
} Ring;

typedef struct Layer {
    int breakSegs;
    float tolerance;
    int nextVertexID, nextSegID, nextRingID;
    PtrArray vertices, segments, rings;
    PtrArray deadVertices, deadSegments, deadRings;
    PtrArray observers;
    int events;
} Layer;

typedef struct Manager {
    Layer *layer;
    int mode;
    FVec2 first, second;
    Segment *turnSeg;
    FVec2 *turnPoints; int turnPointsNum;
} Manager;

/* ---------- small helpers ---------- */

static void arr_push(PtrArray *a, void *p)
{
    if (a->count == a->cap) {
        a->cap = a->cap ? a->cap * 2 : 8;
        a->items = realloc(a->items, sizeof(void *) * a->cap);
    }
    a->items[a->count++] = p;
}

static int arr_index(PtrArray *a, void *p)
{
    for (int i = 0; i < a->count; ++i)
        if (a->items[i] == p) return i;
    return -1;
}

static void arr_remove(PtrArray *a, void *p)
{
    int i = arr_index(a, p);
    if (i < 0) return;
    memmove(a->items + i, a->items + i + 1, sizeof(void *) * (a->count - i - 1));
    a->count--;
}

static float dist2(FVec2 a, FVec2 b) { float dx = a.x - b.x, dy = a.y - b.y; return dx * dx + dy * dy; }

static FVec2 closest_on_line(FVec2 a, FVec2 b, FVec2 p, float *t)
{
    float dx = b.x - a.x, dy = b.y - a.y, len2 = dx * dx + dy * dy;
    float u = len2 > 0 ? ((p.x - a.x) * dx + (p.y - a.y) * dy) / len2 : 0;
    if (u < 0) u = 0;
    if (u > 1) u = 1;
    if (t) *t = u;
    FVec2 r = { a.x + u * dx, a.y + u * dy };
    return r;
}

/* ---------- segment geometry ---------- */

/* Recomputes the polyline of a segment: a line, or the arc from start through ctrl to end. */
static void seg_update_points(Segment *s)
{
    free(s->points);
    s->points = NULL;
    FVec2 a = s->start->pos, b = s->end->pos;
    if (s->ctrl) {
        FVec2 c = s->ctrl->pos;
        double d = 2.0 * (a.x * (c.y - b.y) + c.x * (b.y - a.y) + b.x * (a.y - c.y));
        if (fabs(d) > 1e-9) {
            double a2 = a.x * a.x + a.y * a.y, b2 = b.x * b.x + b.y * b.y, c2 = c.x * c.x + c.y * c.y;
            double cx = (a2 * (c.y - b.y) + c2 * (b.y - a.y) + b2 * (a.y - c.y)) / d;
            double cy = (a2 * (b.x - c.x) + c2 * (a.x - b.x) + b2 * (c.x - a.x)) / d;
            double r = sqrt((a.x - cx) * (a.x - cx) + (a.y - cy) * (a.y - cy));
            double t0 = atan2(a.y - cy, a.x - cx), tc = atan2(c.y - cy, c.x - cx), t1 = atan2(b.y - cy, b.x - cx);
            /* sweep counter-clockwise from start; if ctrl is not on that way, sweep clockwise */
            double ccw1 = fmod(t1 - t0 + 4 * M_PI, 2 * M_PI), ccwc = fmod(tc - t0 + 4 * M_PI, 2 * M_PI);
            double sweep = ccwc <= ccw1 ? ccw1 : ccw1 - 2 * M_PI;
            int n = s->sides > 0 ? s->sides : DEFAULT_CURVE_SIDES;
            s->pointsNum = n + 1;
            s->points = malloc(sizeof(FVec2) * s->pointsNum);
            for (int i = 0; i <= n; ++i) {
                double t = t0 + sweep * i / n;
                s->points[i].x = (float)(cx + r * cos(t));
                s->points[i].y = (float)(cy + r * sin(t));
            }
            s->points[0] = a;
            s->points[n] = b;
            return;
        }
    }
    s->pointsNum = 2;
    s->points = malloc(sizeof(FVec2) * 2);
    s->points[0] = a;
    s->points[1] = b;
}

/* Direction in which segment s leaves vertex v, as an angle. */
static double seg_leave_angle(Segment *s, Vertex *v)
{
    FVec2 from, to;
    if (s->start == v) { from = s->points[0]; to = s->points[1]; }
    else { from = s->points[s->pointsNum - 1]; to = s->points[s->pointsNum - 2]; }
    return atan2(to.y - from.y, to.x - from.x);
}

static Vertex *seg_other(Segment *s, Vertex *v) { return s->start == v ? s->end : s->start; }

/* ---------- layer building blocks ---------- */

static Vertex *vertex_new(Layer *l, FVec2 p, int isCtrl)
{
    Vertex *v = calloc(1, sizeof(Vertex));
    v->id = l->nextVertexID++;
    v->pos = p;
    v->isCtrl = isCtrl;
    arr_push(&l->vertices, v);
    l->events |= LE_PointAdd;
    return v;
}

static void vertex_kill(Layer *l, Vertex *v)
{
    arr_remove(&l->vertices, v);
    arr_push(&l->deadVertices, v);
    l->events |= LE_PointRemove;
}

static Segment *segment_new(Layer *l, Vertex *a, Vertex *b)
{
    Segment *s = calloc(1, sizeof(Segment));
    s->id = l->nextSegID++;
    s->start = a;
    s->end = b;
    s->dirty = 1;
    seg_update_points(s);
    arr_push(&l->segments, s);
    l->events |= LE_SegmentAdd;
    return s;
}

static void segment_kill(Layer *l, Segment *s)
{
    arr_remove(&l->segments, s);
    s->deleted = 1;
    s->dirty = 1;
    arr_push(&l->deadSegments, s);
    if (s->ctrl) { vertex_kill(l, s->ctrl); s->ctrl = NULL; }
    l->events |= LE_SegmentRemove;
}

static Segment *find_segment(Layer *l, Vertex *a, Vertex *b)
{
    for (int i = 0; i < l->segments.count; ++i) {
        Segment *s = l->segments.items[i];
        if ((s->start == a && s->end == b) || (s->start == b && s->end == a)) return s;
    }
    return NULL;
}

static int vertex_degree(Layer *l, Vertex *v)
{
    int n = 0;
    for (int i = 0; i < l->segments.count; ++i) {
        Segment *s = l->segments.items[i];
        if (s->start == v || s->end == v) n++;
    }
    return n;
}

/* Splits straight segment s at vertex v (which lies on it); returns 1 when split. */
static int split_segment_at(Layer *l, Segment *s, Vertex *v)
{
    if (s->ctrl || s->start == v || s->end == v) return 0;
    Vertex *a = s->start, *b = s->end;
    segment_kill(l, s);
    if (!find_segment(l, a, v)) segment_new(l, a, v);
    if (!find_segment(l, v, b)) segment_new(l, v, b);
    return 1;
}

/* The vertex at p: an existing one within tolerance, else a new one, splitting any straight
 * segment that passes through p when the layer breaks segments. */
static Vertex *vertex_at(Layer *l, FVec2 p)
{
    float tol2 = l->tolerance * l->tolerance;
    for (int i = 0; i < l->vertices.count; ++i) {
        Vertex *v = l->vertices.items[i];
        if (!v->isCtrl && dist2(v->pos, p) <= tol2) return v;
    }
    Vertex *v = vertex_new(l, p, 0);
    if (l->breakSegs) {
        for (int i = 0; i < l->segments.count; ++i) {
            Segment *s = l->segments.items[i];
            if (s->ctrl) continue;
            if (dist2(closest_on_line(s->start->pos, s->end->pos, p, NULL), p) <= tol2) {
                v->pos = closest_on_line(s->start->pos, s->end->pos, p, NULL);
                split_segment_at(l, s, v);
                break;
            }
        }
    }
    return v;
}

typedef struct { float t; Vertex *v; } Cut;

static int cut_cmp(const void *a, const void *b)
{
    float d = ((const Cut *)a)->t - ((const Cut *)b)->t;
    return d < 0 ? -1 : d > 0;
}

/* Adds the line p-q; with bBreakSegs it is cut where it crosses or touches other lines. */
static void add_line(Layer *l, FVec2 p, FVec2 q)
{
    Vertex *a = vertex_at(l, p), *b = vertex_at(l, q);
    if (a == b) return;
    if (!l->breakSegs) {
        if (!find_segment(l, a, b)) segment_new(l, a, b);
        return;
    }
    float tol2 = l->tolerance * l->tolerance;
    PtrArray hits = {0};
    Cut *cuts = malloc(sizeof(Cut) * (l->segments.count * 2 + l->vertices.count + 2));
    int n = 0;
    cuts[n].t = 0; cuts[n++].v = a;
    cuts[n].t = 1; cuts[n++].v = b;
    FVec2 A = a->pos, B = b->pos;
    /* existing vertices lying on the new line */
    for (int i = 0; i < l->vertices.count; ++i) {
        Vertex *v = l->vertices.items[i];
        float t;
        if (v == a || v == b || v->isCtrl) continue;
        if (dist2(closest_on_line(A, B, v->pos, &t), v->pos) <= tol2 && t > 0 && t < 1) {
            cuts[n].t = t; cuts[n++].v = v;
        }
    }
    /* crossings with existing straight segments */
    int segCount = l->segments.count;
    for (int i = 0; i < segCount; ++i) arr_push(&hits, l->segments.items[i]);
    for (int i = 0; i < hits.count; ++i) {
        Segment *s = hits.items[i];
        if (s->deleted || s->ctrl) continue;
        FVec2 C = s->start->pos, D = s->end->pos;
        double rx = B.x - A.x, ry = B.y - A.y, sx = D.x - C.x, sy = D.y - C.y;
        double den = rx * sy - ry * sx;
        if (fabs(den) < 1e-12) continue;
        double t = ((C.x - A.x) * sy - (C.y - A.y) * sx) / den;
        double u = ((C.x - A.x) * ry - (C.y - A.y) * rx) / den;
        if (t <= 0 || t >= 1 || u <= 0 || u >= 1) continue;
        /* each coordinate from the line that varies least in it, so axis-aligned walls meet exactly */
        FVec2 x = { (float)(fabs(rx) < fabs(sx) ? A.x + t * rx : C.x + u * sx),
                    (float)(fabs(ry) < fabs(sy) ? A.y + t * ry : C.y + u * sy) };
        if (dist2(x, C) <= tol2 || dist2(x, D) <= tol2) continue; /* touches at a vertex: handled above */
        Vertex *v = vertex_new(l, x, 0);
        split_segment_at(l, s, v);
        cuts[n].t = (float)t; cuts[n++].v = v;
    }
    free(hits.items);
    qsort(cuts, n, sizeof(Cut), cut_cmp);
    for (int i = 0; i + 1 < n; ++i) {
        if (cuts[i].v == cuts[i + 1].v) continue;
        if (!find_segment(l, cuts[i].v, cuts[i + 1].v)) segment_new(l, cuts[i].v, cuts[i + 1].v);
    }
    free(cuts);
}

/* ---------- topology: linked vertices and rings ---------- */

static Vertex *g_sortVertex;

static int link_cmp(const void *pa, const void *pb)
{
    Segment *a = *(Segment *const *)pa, *b = *(Segment *const *)pb;
    double da = seg_leave_angle(a, g_sortVertex), db = seg_leave_angle(b, g_sortVertex);
    return da < db ? -1 : da > db;
}

/* Segments at v sorted counter-clockwise; caller frees. */
static Segment **segs_around(Layer *l, Vertex *v, int *count, const char *active)
{
    Segment **out = malloc(sizeof(Segment *) * (l->segments.count + 1));
    int n = 0;
    for (int i = 0; i < l->segments.count; ++i) {
        Segment *s = l->segments.items[i];
        if (active && !active[i]) continue;
        if (s->start == v || s->end == v) out[n++] = s;
    }
    g_sortVertex = v;
    qsort(out, n, sizeof(Segment *), link_cmp);
    *count = n;
    return out;
}

static int int_cmp(const void *a, const void *b) { return *(const int *)a - *(const int *)b; }

static void ring_free(Ring *r)
{
    free(r->vertexIDs); free(r->segIDs); free(r->points); free(r->gpcVertices);
    free(r);
}

/* Rebuilds linked lists and rings after a change. Rings with the same segments keep their
 * object and ID; new faces get new rings; vanished faces are marked deleted. */
static void rebuild(Layer *l)
{
    int ns = l->segments.count;
    for (int i = 0; i < ns; ++i) seg_update_points(l->segments.items[i]);
    for (int i = 0; i < l->vertices.count; ++i) {
        Vertex *v = l->vertices.items[i];
        int n;
        Segment **around = segs_around(l, v, &n, NULL);
        v->linked.count = 0;
        for (int k = 0; k < n; ++k) arr_push(&v->linked, seg_other(around[k], v));
        free(around);
    }
    /* drop dangling chains: they bound no face */
    char *active = malloc(ns + 1);
    memset(active, 1, ns + 1);
    for (int changed = 1; changed;) {
        changed = 0;
        for (int i = 0; i < ns; ++i) {
            if (!active[i]) continue;
            Segment *s = l->segments.items[i];
            int da = 0, db = 0;
            for (int k = 0; k < ns; ++k) {
                Segment *o = l->segments.items[k];
                if (!active[k]) continue;
                if (o->start == s->start || o->end == s->start) da++;
                if (o->start == s->end || o->end == s->end) db++;
            }
            if (da < 2 || db < 2) { active[i] = 0; changed = 1; }
        }
    }
    /* half-edge 2*i goes start->end, 2*i+1 end->start */
    char *used = calloc(2 * ns + 1, 1);
    PtrArray newRings = {0};
    for (int h0 = 0; h0 < 2 * ns; ++h0) {
        if (used[h0] || !active[h0 / 2]) continue;
        int cap = 16, segNum = 0, vNum = 0, pNum = 0;
        int *segIDs = malloc(sizeof(int) * cap), *vIDs = malloc(sizeof(int) * cap);
        int pCap = 64;
        FVec2 *pts = malloc(sizeof(FVec2) * pCap);
        double area = 0;
        int h = h0, ok = 1;
        while (!used[h]) {
            used[h] = 1;
            Segment *s = l->segments.items[h / 2];
            int fwd = (h % 2) == 0;
            Vertex *from = fwd ? s->start : s->end, *to = fwd ? s->end : s->start;
            if (segNum == cap) { cap *= 2; segIDs = realloc(segIDs, sizeof(int) * cap); vIDs = realloc(vIDs, sizeof(int) * cap); }
            segIDs[segNum++] = s->id;
            vIDs[vNum++] = from->id;
            for (int k = 0; k < s->pointsNum - 1; ++k) {
                FVec2 p = s->points[fwd ? k : s->pointsNum - 1 - k];
                if (pNum == pCap) { pCap *= 2; pts = realloc(pts, sizeof(FVec2) * pCap); }
                pts[pNum++] = p;
            }
            /* next: the segment just clockwise of s around 'to' keeps the face on the left */
            int n;
            Segment **around = segs_around(l, to, &n, active);
            int idx = 0;
            for (int k = 0; k < n; ++k) if (around[k] == s) { idx = k; break; }
            Segment *next = around[(idx - 1 + n) % n];
            free(around);
            int si = arr_index(&l->segments, next);
            h = 2 * si + (next->start == to ? 0 : 1);
            if (segNum > 4 * ns + 4) { ok = 0; break; }
        }
        for (int k = 0; k < pNum; ++k) {
            FVec2 p = pts[k], q = pts[(k + 1) % pNum];
            area += (double)p.x * q.y - (double)q.x * p.y;
        }
        if (!ok || h != h0 || area <= 1e-9) { free(segIDs); free(vIDs); free(pts); continue; }
        Ring *r = calloc(1, sizeof(Ring));
        r->segIDs = segIDs; r->segNum = segNum;
        r->vertexIDs = vIDs; r->vertexNum = vNum;
        r->points = pts; r->pointsNum = pNum;
        arr_push(&newRings, r);
    }
    free(used);
    free(active);
    /* keep identity of rings whose segment set is unchanged */
    for (int i = 0; i < newRings.count; ++i) {
        Ring *r = newRings.items[i];
        int *key = malloc(sizeof(int) * r->segNum);
        memcpy(key, r->segIDs, sizeof(int) * r->segNum);
        qsort(key, r->segNum, sizeof(int), int_cmp);
        Ring *match = NULL;
        for (int k = 0; k < l->rings.count && !match; ++k) {
            Ring *o = l->rings.items[k];
            if (o->segNum != r->segNum) continue;
            int *okey = malloc(sizeof(int) * o->segNum);
            memcpy(okey, o->segIDs, sizeof(int) * o->segNum);
            qsort(okey, o->segNum, sizeof(int), int_cmp);
            if (memcmp(key, okey, sizeof(int) * o->segNum) == 0) match = o;
            free(okey);
        }
        free(key);
        if (match) {
            int moved = match->pointsNum != r->pointsNum ||
                        memcmp(match->points, r->points, sizeof(FVec2) * r->pointsNum) != 0;
            if (moved) { match->dirty = 1; l->events |= LE_RingMove; }
            free(match->vertexIDs); free(match->segIDs); free(match->points);
            match->vertexIDs = r->vertexIDs; match->vertexNum = r->vertexNum;
            match->segIDs = r->segIDs; match->segNum = r->segNum;
            match->points = r->points; match->pointsNum = r->pointsNum;
            r->vertexIDs = NULL; r->segIDs = NULL; r->points = NULL;
            ring_free(r);
            newRings.items[i] = match;
            arr_remove(&l->rings, match);
        } else {
            r->id = l->nextRingID++;
            r->dirty = 1;
            l->events |= LE_RingAdd;
        }
    }
    for (int k = 0; k < l->rings.count; ++k) {
        Ring *o = l->rings.items[k];
        o->deleted = 1;
        o->dirty = 1;
        arr_push(&l->deadRings, o);
        l->events |= LE_RingRemove;
    }
    free(l->rings.items);
    l->rings = newRings;
    /* rings each segment bounds */
    for (int i = 0; i < ns; ++i) {
        Segment *s = l->segments.items[i];
        s->ringNum = 0;
        free(s->ringIDs);
        s->ringIDs = malloc(sizeof(int) * (l->rings.count + 1));
        for (int k = 0; k < l->rings.count; ++k) {
            Ring *r = l->rings.items[k];
            for (int j = 0; j < r->segNum; ++j)
                if (r->segIDs[j] == s->id) { s->ringIDs[s->ringNum++] = r->id; break; }
        }
    }
}

static void remove_isolated_vertices(Layer *l)
{
    for (int i = l->vertices.count - 1; i >= 0; --i) {
        Vertex *v = l->vertices.items[i];
        if (!v->isCtrl && vertex_degree(l, v) == 0) vertex_kill(l, v);
    }
}

/* Rebuilds and tells the observers what changed. */
static void finish(Layer *l)
{
    remove_isolated_vertices(l);
    rebuild(l);
    if (l->events) {
        int ev = l->events;
        l->events = 0;
        for (int i = 0; i < l->observers.count; ++i) ((ObserverFn)l->observers.items[i])(ev);
    }
}

static void layer_free_data(Layer *l)
{
    PtrArray *vs[] = { &l->vertices, &l->deadVertices };
    for (int k = 0; k < 2; ++k) {
        for (int i = 0; i < vs[k]->count; ++i) { Vertex *v = vs[k]->items[i]; free(v->linked.items); free(v); }
        vs[k]->count = 0;
    }
    PtrArray *ss[] = { &l->segments, &l->deadSegments };
    for (int k = 0; k < 2; ++k) {
        for (int i = 0; i < ss[k]->count; ++i) { Segment *s = ss[k]->items[i]; free(s->points); free(s->ringIDs); free(s); }
        ss[k]->count = 0;
    }
    PtrArray *rs[] = { &l->rings, &l->deadRings };
    for (int k = 0; k < 2; ++k) {
        for (int i = 0; i < rs[k]->count; ++i) ring_free(rs[k]->items[i]);
        rs[k]->count = 0;
    }
}

/* ================= CppOperationLayer ================= */

EXPORT void *CreateOperationLayerInstance(int bBreakSegs)
{
    Layer *l = calloc(1, sizeof(Layer));
    l->breakSegs = bBreakSegs;
    l->nextVertexID = l->nextSegID = l->nextRingID = 1;
    return l;
}

EXPORT void DestroyOperationLayerInstance(void *inst)
{
    Layer *l = inst;
    if (!l) return;
    layer_free_data(l);
    free(l->vertices.items); free(l->segments.items); free(l->rings.items);
    free(l->deadVertices.items); free(l->deadSegments.items); free(l->deadRings.items);
    free(l->observers.items);
    free(l);
}

EXPORT void *CopyOperationLayer(void *inst)
{
    Layer *src = inst, *l = CreateOperationLayerInstance(src->breakSegs);
    l->tolerance = src->tolerance;
    Vertex **map = malloc(sizeof(Vertex *) * (src->vertices.count + 1));
    for (int i = 0; i < src->vertices.count; ++i) {
        Vertex *o = src->vertices.items[i];
        map[i] = vertex_new(l, o->pos, o->isCtrl);
        map[i]->id = o->id;
    }
    for (int i = 0; i < src->segments.count; ++i) {
        Segment *o = src->segments.items[i];
        Segment *s = segment_new(l, map[arr_index(&src->vertices, o->start)], map[arr_index(&src->vertices, o->end)]);
        s->id = o->id;
        s->sides = o->sides;
        if (o->ctrl) s->ctrl = map[arr_index(&src->vertices, o->ctrl)];
    }
    free(map);
    l->nextVertexID = src->nextVertexID;
    l->nextSegID = src->nextSegID;
    l->nextRingID = src->nextRingID;
    rebuild(l);
    /* the copy's rings take the source's IDs, matched by their segments */
    for (int i = 0; i < l->rings.count; ++i) {
        Ring *r = l->rings.items[i];
        for (int k = 0; k < src->rings.count; ++k) {
            Ring *o = src->rings.items[k];
            if (o->segNum == r->segNum && memcmp(o->segIDs, r->segIDs, sizeof(int) * r->segNum) == 0) r->id = o->id;
        }
    }
    l->events = 0;
    return l;
}

EXPORT void ClearLayerData(void *inst)
{
    Layer *l = inst;
    int had = l->vertices.count > 0;
    layer_free_data(l);
    if (had) {
        l->events |= LE_PointRemove | LE_SegmentRemove | LE_RingRemove;
        finish(l);
    }
}

EXPORT void InitLayerDefaultOperationRule(void *inst, float fPointTolerance)
{
    ((Layer *)inst)->tolerance = fPointTolerance;
}

EXPORT void AddLayerObserverCallback(void *inst, void *onFinishOperation)
{
    if (onFinishOperation) arr_push(&((Layer *)inst)->observers, onFinishOperation);
}

EXPORT int GetLayerVerticesNum(void *inst) { return ((Layer *)inst)->vertices.count; }

EXPORT void GetLayerVertices(void *inst, void **buffer)
{
    Layer *l = inst;
    memcpy(buffer, l->vertices.items, sizeof(void *) * l->vertices.count);
}

EXPORT int GetLayerSegmentsNum(void *inst) { return ((Layer *)inst)->segments.count; }

EXPORT void GetLayerSegments(void *inst, void **ppSegments)
{
    Layer *l = inst;
    memcpy(ppSegments, l->segments.items, sizeof(void *) * l->segments.count);
}

EXPORT int GetLayerRingsNum(void *inst) { return ((Layer *)inst)->rings.count; }

EXPORT void GetLayerRings(void *inst, void **ppRings)
{
    Layer *l = inst;
    memcpy(ppRings, l->rings.items, sizeof(void *) * l->rings.count);
}

EXPORT void *GetLayerSegmentByID(void *inst, int segID)
{
    Layer *l = inst;
    for (int i = 0; i < l->segments.count; ++i)
        if (((Segment *)l->segments.items[i])->id == segID) return l->segments.items[i];
    return NULL;
}

EXPORT void *GetLayerSegmentStart(void *inst, void *segment) { (void)inst; return segment ? ((Segment *)segment)->start : NULL; }

EXPORT void *GetLayerSegmentEnd(void *inst, void *segment) { (void)inst; return segment ? ((Segment *)segment)->end : NULL; }

EXPORT int SegmentIsCircleCurve(void *segment) { return ((Segment *)segment)->ctrl != NULL; }

/* ================= CppOperationVertex ================= */

EXPORT int GetVertexID(void *inst) { return ((Vertex *)inst)->id; }

EXPORT void GetVertexVector(void *inst, FVec2 *size) { *size = ((Vertex *)inst)->pos; }

EXPORT int GetVertexLinkedVerticesCount(void *inst) { return ((Vertex *)inst)->linked.count; }

EXPORT void GetVertexLinkedVertices(void *inst, void **buffer)
{
    Vertex *v = inst;
    memcpy(buffer, v->linked.items, sizeof(void *) * v->linked.count);
}

EXPORT int GetVertexLinkedIndex(void *inst, void *linkedVertexPtr) { return arr_index(&((Vertex *)inst)->linked, linkedVertexPtr); }

EXPORT void *GetVertexPreLinked(void *inst, int nIndex)
{
    Vertex *v = inst;
    int n = v->linked.count;
    if (nIndex < 0 || nIndex >= n) return NULL;
    return v->linked.items[(nIndex - 1 + n) % n];
}

EXPORT void *GetVertexNextLinked(void *inst, int nIndex)
{
    Vertex *v = inst;
    int n = v->linked.count;
    if (nIndex < 0 || nIndex >= n) return NULL;
    return v->linked.items[(nIndex + 1) % n];
}

EXPORT int IsCtrlVertex(void *inst) { return ((Vertex *)inst)->isCtrl; }

/* ================= CppRing ================= */

EXPORT int GetRingID(void *inst) { return ((Ring *)inst)->id; }

EXPORT int GetRingVertexIDArrayNum(void *inst) { return ((Ring *)inst)->vertexNum; }

EXPORT void GetRingVertexIDArray(void *inst, int *buffer)
{
    Ring *r = inst;
    memcpy(buffer, r->vertexIDs, sizeof(int) * r->vertexNum);
}

EXPORT int GetRingSegmentIDsNum(void *inst) { return ((Ring *)inst)->segNum; }

EXPORT void GetRingSegmentIDs(void *inst, int *buffer)
{
    Ring *r = inst;
    memcpy(buffer, r->segIDs, sizeof(int) * r->segNum);
}

/* Fills polygon with one outer contour, counter-clockwise; the buffers belong to the ring and
 * stay valid until the next call for this ring or until the layer frees it. */
EXPORT void GetRingGpcPolygon(void *inst, GpcPolygon *polygon)
{
    Ring *r = inst;
    free(r->gpcVertices);
    r->gpcVertices = malloc(sizeof(GpcVertex) * (r->pointsNum + 1));
    for (int i = 0; i < r->pointsNum; ++i) {
        r->gpcVertices[i].x = r->points[i].x;
        r->gpcVertices[i].y = r->points[i].y;
    }
    r->gpcList.num_vertices = r->pointsNum;
    r->gpcList.vertex = r->gpcVertices;
    r->gpcHole = 0;
    polygon->num_contours = 1;
    polygon->hole = &r->gpcHole;
    polygon->contour = &r->gpcList;
}

EXPORT int IsRingDeleted(void *inst) { return ((Ring *)inst)->deleted; }

EXPORT int IsRingDirty(void *inst) { return ((Ring *)inst)->dirty; }

EXPORT void ResetRingDirty(void *inst) { ((Ring *)inst)->dirty = 0; }

/* ================= CppSegment ================= */

EXPORT int GetSegmentID(void *inst) { return ((Segment *)inst)->id; }

EXPORT int GetSegmentPointsNum(void *inst) { return ((Segment *)inst)->pointsNum; }

EXPORT void GetSegmentPoints(void *inst, FVec2 *buffer)
{
    Segment *s = inst;
    memcpy(buffer, s->points, sizeof(FVec2) * s->pointsNum);
}

EXPORT int GetSegmentReleatedRingsCount(void *inst) { return ((Segment *)inst)->ringNum; }

EXPORT void GetSegmentReleatedRingIDs(void *inst, int *buffer)
{
    Segment *s = inst;
    memcpy(buffer, s->ringIDs, sizeof(int) * s->ringNum);
}

EXPORT int IsSegmentDeleted(void *inst) { return ((Segment *)inst)->deleted; }

EXPORT int IsSegmentDirty(void *inst) { return ((Segment *)inst)->dirty; }

EXPORT void ResetSegmentDirty(void *inst) { ((Segment *)inst)->dirty = 0; }

/* ================= CppOpVertexManager ================= */

EXPORT void *CreateOpVertexManagerInstance(void *layer)
{
    Manager *m = calloc(1, sizeof(Manager));
    m->layer = layer;
    return m;
}

EXPORT void DestroyOpVertexManagerInstance(void *inst)
{
    Manager *m = inst;
    if (!m) return;
    free(m->turnPoints);
    free(m);
}

EXPORT int GetOpMode(void *inst) { return ((Manager *)inst)->mode; }

EXPORT void GetDrawFirstPoint(void *inst, FVec2 *size) { *size = ((Manager *)inst)->first; }

EXPORT void GetDrawSecondPoint(void *inst, FVec2 *size) { *size = ((Manager *)inst)->second; }

EXPORT void *GetClosestVertex(void *inst, FVec2 *point, float fTolerance)
{
    Layer *l = ((Manager *)inst)->layer;
    Vertex *best = NULL;
    float bestD = fTolerance * fTolerance;
    for (int i = 0; i < l->vertices.count; ++i) {
        Vertex *v = l->vertices.items[i];
        float d = dist2(v->pos, *point);
        if (d <= bestD) { bestD = d; best = v; }
    }
    return best;
}

EXPORT void *GetClosestSegment(void *inst, FVec2 *point, FVec2 *closestPoint, float fTolerance)
{
    Layer *l = ((Manager *)inst)->layer;
    Segment *best = NULL;
    float bestD = fTolerance * fTolerance;
    for (int i = 0; i < l->segments.count; ++i) {
        Segment *s = l->segments.items[i];
        for (int k = 0; k + 1 < s->pointsNum; ++k) {
            FVec2 c = closest_on_line(s->points[k], s->points[k + 1], *point, NULL);
            float d = dist2(c, *point);
            if (d <= bestD) { bestD = d; best = s; *closestPoint = c; }
        }
    }
    return best;
}

EXPORT void BeginDrawLine(void *inst) { ((Manager *)inst)->mode = OP_LINE_FIRST; }

EXPORT void BeginDrawRect(void *inst) { ((Manager *)inst)->mode = OP_RECT_FIRST; }

/* Line: the first point starts a polyline, each later point adds a line from the previous one.
 * Rectangle: two opposite corners add the four sides, then a new rectangle may start. */
EXPORT void ConfirmDrawingPoint(void *inst, FVec2 *point)
{
    Manager *m = inst;
    Layer *l = m->layer;
    switch (m->mode) {
    case OP_LINE_FIRST:
        m->first = *point;
        m->mode = OP_LINE_SECOND;
        break;
    case OP_LINE_SECOND:
        m->second = *point;
        add_line(l, m->first, m->second);
        finish(l);
        m->first = m->second;
        break;
    case OP_RECT_FIRST:
        m->first = *point;
        m->mode = OP_RECT_SECOND;
        break;
    case OP_RECT_SECOND: {
        m->second = *point;
        FVec2 a = m->first, c = m->second, b = { c.x, a.y }, d = { a.x, c.y };
        if (fabsf(a.x - c.x) > l->tolerance && fabsf(a.y - c.y) > l->tolerance) {
            add_line(l, a, b);
            add_line(l, b, c);
            add_line(l, c, d);
            add_line(l, d, a);
            finish(l);
        }
        m->mode = OP_RECT_FIRST;
        break;
    }
    default:
        break;
    }
}

EXPORT void EndDrawOperation(void *inst) { ((Manager *)inst)->mode = OP_NONE; }

EXPORT void BeginTurn2CircleCurve(void *inst, void *segment)
{
    Manager *m = inst;
    m->turnSeg = segment;
    m->mode = OP_TURN_TO_CIRCLE_CURVE;
}

EXPORT void *GetTurnToCurveSegment(void *inst) { return ((Manager *)inst)->turnSeg; }

EXPORT int GetDefaultCircleCurveSidesNum(void) { return DEFAULT_CURVE_SIDES; }

/* Preview of the arc the turning segment would take through ctrl; ppPoints receives up to
 * GetDefaultCircleCurveSidesNum() + 1 points, GetTurningCircleCurvePointsNum tells how many. */
EXPORT void GetTurningCircleCurvePoints(void *inst, FVec2 *ctrl, FVec2 *center, FVec2 *ppPoints)
{
    Manager *m = inst;
    Segment *s = m->turnSeg;
    m->turnPointsNum = 0;
    if (!s) return;
    Vertex c = { 0 };
    c.pos = *ctrl;
    Segment tmp = *s;
    tmp.ctrl = &c;
    tmp.sides = DEFAULT_CURVE_SIDES;
    tmp.points = NULL;
    seg_update_points(&tmp);
    memcpy(ppPoints, tmp.points, sizeof(FVec2) * tmp.pointsNum);
    m->turnPointsNum = tmp.pointsNum;
    /* centre: equidistant from start, ctrl and end (the midpoint of a straight preview) */
    FVec2 a = s->start->pos, b = s->end->pos;
    double d = 2.0 * (a.x * (ctrl->y - b.y) + ctrl->x * (b.y - a.y) + b.x * (a.y - ctrl->y));
    if (fabs(d) > 1e-9) {
        double a2 = a.x * a.x + a.y * a.y, b2 = b.x * b.x + b.y * b.y, c2 = ctrl->x * ctrl->x + ctrl->y * ctrl->y;
        center->x = (float)((a2 * (ctrl->y - b.y) + c2 * (b.y - a.y) + b2 * (a.y - ctrl->y)) / d);
        center->y = (float)((a2 * (b.x - ctrl->x) + c2 * (a.x - b.x) + b2 * (ctrl->x - a.x)) / d);
    } else {
        center->x = (a.x + b.x) / 2;
        center->y = (a.y + b.y) / 2;
    }
    free(tmp.points);
}

EXPORT int GetTurningCircleCurvePointsNum(void *inst) { return ((Manager *)inst)->turnPointsNum; }

EXPORT void EndTurn2CircleCurve(void *inst, FVec2 *ctrlPoint)
{
    Manager *m = inst;
    Segment *s = m->turnSeg;
    m->mode = OP_NONE;
    m->turnSeg = NULL;
    if (!s || s->deleted) return;
    Layer *l = m->layer;
    if (!s->ctrl) s->ctrl = vertex_new(l, *ctrlPoint, 1);
    else s->ctrl->pos = *ctrlPoint;
    if (!s->sides) s->sides = DEFAULT_CURVE_SIDES;
    s->dirty = 1;
    l->events |= LE_CurveUpdate | LE_SegmentMove;
    finish(l);
}

/* Moves the vertex to destPoint; the segments at it follow. A control vertex reshapes its arc. */
EXPORT void DragPoint(void *inst, void *dragVertex, FVec2 *destPoint)
{
    Manager *m = inst;
    Layer *l = m->layer;
    Vertex *v = dragVertex;
    m->mode = OP_DRAGGING_POINT;
    v->pos = *destPoint;
    for (int i = 0; i < l->segments.count; ++i) {
        Segment *s = l->segments.items[i];
        if (s->start == v || s->end == v || s->ctrl == v) s->dirty = 1;
    }
    l->events |= LE_PointMove | LE_SegmentMove;
    finish(l);
}

/* Moves the segment (and its control vertex) so that its midpoint lands on destPoint. */
EXPORT void DragSegment(void *inst, void *dragSegment, FVec2 *destPoint)
{
    Manager *m = inst;
    Layer *l = m->layer;
    Segment *s = dragSegment;
    m->mode = OP_DRAGGING_SEGMENT;
    float dx = destPoint->x - (s->start->pos.x + s->end->pos.x) / 2;
    float dy = destPoint->y - (s->start->pos.y + s->end->pos.y) / 2;
    Vertex *vs[3] = { s->start, s->end, s->ctrl };
    for (int k = 0; k < 3; ++k) {
        if (!vs[k]) continue;
        vs[k]->pos.x += dx;
        vs[k]->pos.y += dy;
    }
    for (int i = 0; i < l->segments.count; ++i) {
        Segment *o = l->segments.items[i];
        if (o->start == s->start || o->end == s->start || o->start == s->end || o->end == s->end) o->dirty = 1;
    }
    l->events |= LE_PointMove | LE_SegmentMove;
    finish(l);
}

/* Ends a drag: a dragged vertex that now lies on another vertex (within tolerance) is merged
 * into it. */
EXPORT void EndDrag(void *inst)
{
    Manager *m = inst;
    Layer *l = m->layer;
    m->mode = OP_NONE;
    float tol2 = l->tolerance * l->tolerance;
    for (int i = 0; i < l->vertices.count; ++i) {
        Vertex *a = l->vertices.items[i];
        if (a->isCtrl) continue;
        for (int k = i + 1; k < l->vertices.count; ++k) {
            Vertex *b = l->vertices.items[k];
            if (b->isCtrl || dist2(a->pos, b->pos) > tol2) continue;
            for (int j = l->segments.count - 1; j >= 0; --j) {
                Segment *s = l->segments.items[j];
                if (s->start == b) s->start = a;
                if (s->end == b) s->end = a;
                if (s->start == s->end) segment_kill(l, s);
                else if (find_segment(l, s->start, s->end) != s) segment_kill(l, s);
            }
            vertex_kill(l, b);
            --k;
        }
    }
    finish(l);
}

EXPORT void DeletePoint(void *inst, void *deletedVertex)
{
    Layer *l = ((Manager *)inst)->layer;
    Vertex *v = deletedVertex;
    if (arr_index(&l->vertices, v) < 0) return;
    for (int i = l->segments.count - 1; i >= 0; --i) {
        Segment *s = l->segments.items[i];
        if (s->ctrl == v) { s->ctrl = NULL; s->dirty = 1; l->events |= LE_CurveUpdate; }
        else if (s->start == v || s->end == v) segment_kill(l, s);
    }
    if (arr_index(&l->vertices, v) >= 0) vertex_kill(l, v);
    remove_isolated_vertices(l);
    finish(l);
}

EXPORT void DeleteSegment(void *inst, void *deletedSeg)
{
    Layer *l = ((Manager *)inst)->layer;
    Segment *s = deletedSeg;
    if (s->deleted) return;
    segment_kill(l, s);
    remove_isolated_vertices(l);
    finish(l);
}

/* Deletes the segments of the ring that bound no other ring. */
EXPORT void DeleteRing(void *inst, void *deletedRing)
{
    Layer *l = ((Manager *)inst)->layer;
    Ring *r = deletedRing;
    if (r->deleted) return;
    for (int j = 0; j < r->segNum; ++j) {
        Segment *s = GetLayerSegmentByID(l, r->segIDs[j]);
        if (s && s->ringNum <= 1) segment_kill(l, s);
    }
    remove_isolated_vertices(l);
    finish(l);
}

EXPORT int SplitSegmentWithPoint(void *inst, void *seg, FVec2 *point)
{
    Layer *l = ((Manager *)inst)->layer;
    Segment *s = seg;
    float t;
    if (s->deleted || s->ctrl) return 0;
    FVec2 p = closest_on_line(s->start->pos, s->end->pos, *point, &t);
    float tol2 = l->tolerance * l->tolerance;
    if (dist2(p, s->start->pos) <= tol2 || dist2(p, s->end->pos) <= tol2) return 0;
    Vertex *v = vertex_new(l, p, 0);
    split_segment_at(l, s, v);
    finish(l);
    return 1;
}

EXPORT void UpdateCircleCurveSidesNum(void *inst, void *circleCurve, int sidesNum)
{
    Layer *l = ((Manager *)inst)->layer;
    Segment *s = circleCurve;
    if (sidesNum < 1) return;
    s->sides = sidesNum;
    s->dirty = 1;
    l->events |= LE_CurveUpdate;
    finish(l);
}

static void mirror(Manager *m, FVec2 *center, int horizontal)
{
    Layer *l = m->layer;
    for (int i = 0; i < l->vertices.count; ++i) {
        Vertex *v = l->vertices.items[i];
        if (horizontal) v->pos.x = 2 * center->x - v->pos.x;
        else v->pos.y = 2 * center->y - v->pos.y;
    }
    for (int i = 0; i < l->segments.count; ++i) ((Segment *)l->segments.items[i])->dirty = 1;
    l->events |= LE_PointMove | LE_SegmentMove;
    finish(l);
}

/* Mirrors the whole layer left-right about the vertical line through center. */
EXPORT void TurnOverHorizontal(void *inst, FVec2 *center) { mirror(inst, center, 1); }

/* Mirrors the whole layer top-bottom about the horizontal line through center. */
EXPORT void TurnOverVertical(void *inst, FVec2 *center) { mirror(inst, center, 0); }
