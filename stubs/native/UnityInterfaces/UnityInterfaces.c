/*
 * Stand-in for the native BSP builder (UnityInterfaces.dll) that wgModule/DynamicLoader loads and
 * wgModule/wgBSP/BSPStatic binds 25 wgBSP* exports from. A plain builder, no boolean cuts: each
 * brush keeps its builder data, type and placement; ModelUpdate reports every enabled brush's
 * polygons through the OnPolygonCreated callback (sibling index, brush name, "Bottom", "Top",
 * "Side_<n>") and streams one mesh of the additive brushes' polygons through the mesh callbacks
 * (Reset, vertices, normals, tangents, binormals, uvs, indices, one material range per material
 * and polygon flags, PostSetting, OnMeshCreated), or OnCreateMeshFailed when there is nothing.
 * Cleanup forgets the callbacks, so the builder calls no more into managed code.
 * Geometry: a PolygonalVolume brush is its outline extruded along engine z by its height, a Cube
 * brush a box of its size around its origin; other builders give no polygons. Engine space is
 * turned into Unity space by the model matrix, then the brush's scale, rotation and position.
 */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { float x, y; } Vec2;
typedef struct { float x, y, z; } Vec3;
typedef struct { float x, y, z, w; } Quat;
typedef struct { float m[16]; } Matrix4x4; /* Unity layout: column-major, m[col * 4 + row] */

typedef void (*CB_OnCreateMeshFailed)(void *model, int error);
typedef void (*CB_Model)(void *model);
typedef void (*CB_Vec3)(void *model, float x, float y, float z);
typedef void (*CB_InsertVertexIndex)(void *model, int index);
typedef void (*CB_InsertUV)(void *model, float u, float v);
typedef void (*CB_InsertMaterial)(void *model, const char *name, uint32_t start, uint32_t triangles, int surfFlags);
typedef int (*CB_OnPolygonCreated)(void *model, int siblingIndex, const char *brushName, const char *itemName,
                                   Vec3 normal, uint32_t count, Vec3 *points, Vec2 *uvs, uint8_t *uvMode,
                                   int32_t *smoothingMask, int32_t *materialId, uint32_t *polyFlags,
                                   char *materialName, int materialNameLength);

static CB_OnCreateMeshFailed s_onCreateMeshFailed;
static CB_Model s_onMeshCreated, s_reset, s_postSetting;
static CB_Vec3 s_insertVertex, s_insertNormal, s_insertTangent, s_insertBinormal;
static CB_InsertVertexIndex s_insertVertexIndex;
static CB_InsertUV s_insertUV;
static CB_InsertMaterial s_insertMaterial;
static CB_OnPolygonCreated s_onPolygonCreated;

void wgBSPSetOnCreateMeshFailed(void *cb) { s_onCreateMeshFailed = (CB_OnCreateMeshFailed)cb; }
void wgBSPSetOnMeshCreated(void *cb) { s_onMeshCreated = (CB_Model)cb; }
void wgBSPSetInsertVertex(void *cb) { s_insertVertex = (CB_Vec3)cb; }
void wgBSPSetInsertVertexIndex(void *cb) { s_insertVertexIndex = (CB_InsertVertexIndex)cb; }
void wgBSPSetReset(void *cb) { s_reset = (CB_Model)cb; }
void wgBSPSetInsertNormal(void *cb) { s_insertNormal = (CB_Vec3)cb; }
void wgBSPSetInsertTangent(void *cb) { s_insertTangent = (CB_Vec3)cb; }
void wgBSPSetInsertBinormal(void *cb) { s_insertBinormal = (CB_Vec3)cb; }
void wgBSPSetInsertUV(void *cb) { s_insertUV = (CB_InsertUV)cb; }
void wgBSPSetInsertMaterial(void *cb) { s_insertMaterial = (CB_InsertMaterial)cb; }
void wgBSPSetPostSetting(void *cb) { s_postSetting = (CB_Model)cb; }
void wgBSPSetOnPolygonCreated(void *cb) { s_onPolygonCreated = (CB_OnPolygonCreated)cb; }

/* Releases the module's own state: every callback is forgotten until it is set again. */
void wgBSPCleanup(void)
{
    s_onCreateMeshFailed = NULL;
    s_onMeshCreated = s_reset = s_postSetting = NULL;
    s_insertVertex = s_insertNormal = s_insertTangent = s_insertBinormal = NULL;
    s_insertVertexIndex = NULL;
    s_insertUV = NULL;
    s_insertMaterial = NULL;
    s_onPolygonCreated = NULL;
}

enum { CUBE = 0, POLYGONAL_VOLUME = 1 };
enum { BRUSH_ADD = 1 };
#define NAME_LENGTH 256
#define DEFAULT_MATERIAL "DefaultBSPMaterial"

typedef struct Brush
{
    int sibling, builderType, brushType, enabled;
    char name[NAME_LENGTH];
    Vec3 position, scale;
    Quat rotation;
    Vec3 size;        /* Cube */
    Vec3 *outline;    /* PolygonalVolume */
    uint32_t count;
    float height;
    struct Brush *next;
} Brush;

typedef struct
{
    Matrix4x4 toUnity;
    int vDirection; /* 0 up, 1 down */
    Brush *brushes;
} Model;

/* One polygon as built: points and uvs in Unity space, and what the project's factory set. */
typedef struct
{
    Vec3 normal, tangent, points[64];
    Vec2 uvs[64];
    uint32_t count, polyFlags;
    char material[NAME_LENGTH];
} Poly;

static Vec3 v3(float x, float y, float z) { Vec3 v = { x, y, z }; return v; }
static Vec3 sub(Vec3 a, Vec3 b) { return v3(a.x - b.x, a.y - b.y, a.z - b.z); }
static Vec3 cross(Vec3 a, Vec3 b) { return v3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
static float dot(Vec3 a, Vec3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
static Vec3 normalize(Vec3 a)
{
    float l = sqrtf(dot(a, a));
    return l > 1e-12f ? v3(a.x / l, a.y / l, a.z / l) : a;
}
static Vec3 rotate(Quat q, Vec3 v)
{
    Vec3 u = v3(q.x, q.y, q.z), t = cross(u, v);
    t = v3(2 * t.x, 2 * t.y, 2 * t.z);
    Vec3 c = cross(u, t);
    return v3(v.x + q.w * t.x + c.x, v.y + q.w * t.y + c.y, v.z + q.w * t.z + c.z);
}
static Vec3 mul(const Matrix4x4 *m, Vec3 p, float w)
{
    const float *a = m->m;
    return v3(a[0] * p.x + a[4] * p.y + a[8] * p.z + a[12] * w,
              a[1] * p.x + a[5] * p.y + a[9] * p.z + a[13] * w,
              a[2] * p.x + a[6] * p.y + a[10] * p.z + a[14] * w);
}
/* Engine point (w 1) or direction (w 0) into Unity space, then through the brush's placement. */
static Vec3 place(const Model *model, const Brush *brush, Vec3 p, float w)
{
    Vec3 u = mul(&model->toUnity, p, w);
    if (w == 0)
        return normalize(rotate(brush->rotation, v3(u.x / brush->scale.x, u.y / brush->scale.y, u.z / brush->scale.z)));
    u = rotate(brush->rotation, v3(u.x * brush->scale.x, u.y * brush->scale.y, u.z * brush->scale.z));
    return v3(u.x + brush->position.x, u.y + brush->position.y, u.z + brush->position.z);
}

void *wgBSPModelStart(Matrix4x4 matrix, int vDirection)
{
    Model *model = (Model *)calloc(1, sizeof(Model));
    model->toUnity = matrix;
    model->vDirection = vDirection;
    return model;
}

static void free_brush(Brush *brush)
{
    free(brush->outline);
    free(brush);
}

void wgBSPModelOnDestroy(void *data)
{
    Model *model = (Model *)data;
    if (model == NULL)
        return;
    while (model->brushes != NULL)
    {
        Brush *next = model->brushes->next;
        free_brush(model->brushes);
        model->brushes = next;
    }
    free(model);
}

void *wgBSPBrushCreate(void *data, int siblingIndex, int builderType, int brushType, const char *name)
{
    Model *model = (Model *)data;
    Brush *brush;
    if (model == NULL)
        return NULL;
    brush = (Brush *)calloc(1, sizeof(Brush));
    brush->sibling = siblingIndex;
    brush->builderType = builderType;
    brush->brushType = brushType;
    brush->enabled = 1;
    strncpy(brush->name, name ? name : "", NAME_LENGTH - 1);
    brush->scale = v3(1, 1, 1);
    brush->rotation.w = 1;
    brush->size = v3(100, 100, 100);
    brush->next = model->brushes;
    model->brushes = brush;
    return brush;
}

/* Unlinks and frees the brush; unknown or null handles are ignored. */
void wgBSPBrushOnDestroy(void *data, void *handle)
{
    Model *model = (Model *)data;
    Brush **link;
    if (model == NULL || handle == NULL)
        return;
    for (link = &model->brushes; *link != NULL; link = &(*link)->next)
    {
        if (*link == handle)
        {
            *link = ((Brush *)handle)->next;
            free_brush((Brush *)handle);
            return;
        }
    }
}

void wgBSPBrushEnable(void *brush, int enable) { if (brush) ((Brush *)brush)->enabled = enable; }
void wgBSPBrushSetType(void *brush, int type) { if (brush) ((Brush *)brush)->brushType = type; }
void wgBSPBrushSetPosition(void *model, void *brush, Vec3 v) { (void)model; if (brush) ((Brush *)brush)->position = v; }
void wgBSPBrushSetRotation(void *model, void *brush, Quat q) { (void)model; if (brush) ((Brush *)brush)->rotation = q; }
void wgBSPBrushSetScale(void *model, void *brush, Vec3 v) { (void)model; if (brush) ((Brush *)brush)->scale = v; }

/* Attribute blocks as the builders marshal them. */
typedef struct { Vec3 *polygon; uint32_t count; float height; } PolygonalVolumeData;
typedef struct { Vec3 size; float wallThickness; uint64_t hollow, tessellated; } CubeData;

/* Copies a builder's data into the brush; the block and its outline are freed by the caller. */
void wgBSPBuilderApplyData(void *model, void *handle, void *attr)
{
    Brush *brush = (Brush *)handle;
    (void)model;
    if (brush == NULL || attr == NULL)
        return;
    if (brush->builderType == POLYGONAL_VOLUME)
    {
        const PolygonalVolumeData *data = (const PolygonalVolumeData *)attr;
        free(brush->outline);
        brush->outline = NULL;
        brush->count = data->polygon != NULL ? data->count : 0;
        if (brush->count > 0)
        {
            brush->outline = (Vec3 *)malloc(sizeof(Vec3) * brush->count);
            memcpy(brush->outline, data->polygon, sizeof(Vec3) * brush->count);
        }
        brush->height = data->height;
    }
    else if (brush->builderType == CUBE)
    {
        brush->size = ((const CubeData *)attr)->size;
    }
}

/* Writes a builder type's defaults into the block: a 100 cm cube, an empty volume of height 0. */
void wgBSPBuilderApplyDefault(void *model, int builderType, void *attr)
{
    (void)model;
    if (attr == NULL)
        return;
    if (builderType == CUBE)
        ((CubeData *)attr)->size = v3(100, 100, 100);
    else if (builderType == POLYGONAL_VOLUME)
        memset(attr, 0, sizeof(PolygonalVolumeData));
}

/* Fills poly from engine-space points, hands it to the project's factory and keeps its answer. */
static void report(Model *model, Brush *brush, const char *item, const Vec3 *points, uint32_t count, Poly *poly)
{
    Vec3 e1 = sub(points[1], points[0]), normal = normalize(cross(e1, sub(points[count - 1], points[0])));
    Vec3 tangent = normalize(e1), bitangent = cross(normal, tangent);
    float vSign = model->vDirection == 1 ? -1.0f : 1.0f;
    uint8_t uvMode = 0;
    int32_t smoothing = 0, materialId = 0;
    uint32_t i;

    if (count > 64)
        count = 64;
    memset(poly, 0, sizeof(Poly));
    poly->count = count;
    for (i = 0; i < count; i++)
    {
        /* Measured texture coordinates: metres along the face (engine units are centimetres). */
        poly->uvs[i].x = dot(points[i], tangent) / 100.0f;
        poly->uvs[i].y = vSign * dot(points[i], bitangent) / 100.0f;
        poly->points[i] = place(model, brush, points[i], 1);
    }
    poly->normal = place(model, brush, normal, 0);
    poly->tangent = place(model, brush, tangent, 0);
    if (s_onPolygonCreated != NULL &&
        s_onPolygonCreated(model, brush->sibling, brush->name, item, poly->normal, count, poly->points, poly->uvs,
                           &uvMode, &smoothing, &materialId, &poly->polyFlags, poly->material, NAME_LENGTH))
    {
        poly->material[NAME_LENGTH - 1] = '\0';
    }
    else
    {
        poly->polyFlags = 0;
        poly->material[0] = '\0';
    }
    if (poly->material[0] == '\0')
        strcpy(poly->material, DEFAULT_MATERIAL);
}

/* The brush's faces in engine space: bottom (facing down), top, then one side per edge. */
static uint32_t build_brush(Model *model, Brush *brush, Poly *polys, uint32_t max)
{
    Vec3 base[64], top[64], face[64], box[4];
    uint32_t n = 0, count = 0, i;
    float height = 0;
    char item[32];

    if (brush->builderType == POLYGONAL_VOLUME && brush->count >= 3)
    {
        count = brush->count < 64 ? brush->count : 64;
        memcpy(base, brush->outline, sizeof(Vec3) * count);
        height = brush->height;
    }
    else if (brush->builderType == CUBE)
    {
        Vec3 h = v3(brush->size.x / 2, brush->size.y / 2, brush->size.z / 2);
        box[0] = v3(-h.x, -h.y, -h.z); box[1] = v3(h.x, -h.y, -h.z);
        box[2] = v3(h.x, h.y, -h.z); box[3] = v3(-h.x, h.y, -h.z);
        memcpy(base, box, sizeof(box));
        count = 4;
        height = brush->size.z;
    }
    if (count < 3 || max < count + 2)
        return 0;
    /* Outlines may wind either way: orient them counter-clockwise seen from above (+z). */
    {
        float area = 0;
        for (i = 0; i < count; i++)
            area += base[i].x * base[(i + 1) % count].y - base[(i + 1) % count].x * base[i].y;
        if (area < 0)
            for (i = 0; i < count / 2; i++)
            {
                Vec3 t = base[i];
                base[i] = base[count - 1 - i];
                base[count - 1 - i] = t;
            }
    }
    for (i = 0; i < count; i++)
    {
        top[i] = v3(base[i].x, base[i].y, base[i].z + height);
        face[i] = base[count - 1 - i];
    }
    report(model, brush, "Bottom", face, count, &polys[n++]);
    report(model, brush, "Top", top, count, &polys[n++]);
    for (i = 0; i < count; i++)
    {
        uint32_t j = (i + 1) % count;
        face[0] = base[i]; face[1] = base[j]; face[2] = top[j]; face[3] = top[i];
        snprintf(item, sizeof(item), "Side_%u", i);
        report(model, brush, item, face, 4, &polys[n++]);
    }
    return n;
}

#define MAX_POLYS 4096

/* Rebuilds the model: reports every enabled brush's polygons, then streams the mesh. */
void wgBSPModelUpdate(void *data)
{
    Model *model = (Model *)data;
    Poly *polys;
    uint32_t total = 0, i, k, vertex = 0, index = 0;
    Brush *brush;
    int last = -1;

    if (model == NULL)
        return;
    polys = (Poly *)malloc(sizeof(Poly) * MAX_POLYS);
    /* Brushes in sibling order; subtractive ones are reported but cut nothing and add nothing. */
    for (;;)
    {
        Brush *next = NULL;
        for (brush = model->brushes; brush != NULL; brush = brush->next)
            if (brush->sibling > last && (next == NULL || brush->sibling < next->sibling))
                next = brush;
        if (next == NULL)
            break;
        last = next->sibling;
        for (brush = model->brushes; brush != NULL; brush = brush->next)
        {
            uint32_t n;
            if (brush->sibling != last || !brush->enabled)
                continue;
            n = build_brush(model, brush, polys + total, MAX_POLYS - total);
            if (brush->brushType == BRUSH_ADD)
                total += n;
        }
    }
    if (s_reset)
        s_reset(model);
    if (total == 0)
    {
        if (s_onCreateMeshFailed)
            s_onCreateMeshFailed(model, 1);
        free(polys);
        return;
    }
    /* One range per material and flags, in first-seen order; each polygon a triangle fan. */
    for (i = 0; i < total; i++)
    {
        uint32_t start = index;
        if (polys[i].count == 0)
            continue;
        for (k = i; k < total; k++)
        {
            Poly *p = &polys[k];
            uint32_t v;
            Vec3 b;
            if (p->count == 0 || p->polyFlags != polys[i].polyFlags || strcmp(p->material, polys[i].material) != 0)
                continue;
            b = cross(p->normal, p->tangent);
            for (v = 0; v < p->count; v++)
            {
                if (s_insertVertex) s_insertVertex(model, p->points[v].x, p->points[v].y, p->points[v].z);
                if (s_insertNormal) s_insertNormal(model, p->normal.x, p->normal.y, p->normal.z);
                if (s_insertTangent) s_insertTangent(model, p->tangent.x, p->tangent.y, p->tangent.z);
                if (s_insertBinormal) s_insertBinormal(model, b.x, b.y, b.z);
                if (s_insertUV) s_insertUV(model, p->uvs[v].x, p->uvs[v].y);
            }
            /* Fan triangles keep the polygon's winding, so they face along its normal. */
            for (v = 1; v + 1 < p->count; v++)
            {
                if (s_insertVertexIndex)
                {
                    s_insertVertexIndex(model, (int)vertex);
                    s_insertVertexIndex(model, (int)(vertex + v));
                    s_insertVertexIndex(model, (int)(vertex + v + 1));
                }
                index += 3;
            }
            vertex += p->count;
            if (k != i)
                p->count = 0;
        }
        if (s_insertMaterial)
            s_insertMaterial(model, polys[i].material, start, (index - start) / 3, (int)polys[i].polyFlags);
        polys[i].count = 0;
    }
    free(polys);
    if (s_postSetting)
        s_postSetting(model);
    if (s_onMeshCreated)
        s_onMeshCreated(model);
}
