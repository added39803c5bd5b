/*
 * Stand-in for the native "HttpWebRequest" library the client calls through DllImport
 * (MinoLix.Net.EmWebRequest and MinoLix.ConsoleCommand.PingCommand). It does real HTTP with
 * libcurl: each dispatched request runs on its own worker thread and reports back through the
 * callbacks stored in the managed state block (progress, then finish once).
 *
 * Setting: MINOLIX_CONNECT_TO (comma-separated curl "HOST:PORT:CONNECT-HOST:CONNECT-PORT"
 * entries, taking precedence) redirects hosts to this machine; in any case the hosts named in
 * the code (PingCommand, UploaderTemplate, DownloadTemplate) go to the server stand-in at
 * 127.0.0.1:18480.
 */
#include <curl/curl.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#pragma pack(push, 1)
typedef struct { int32_t nLength; char *pData; } LengthData;
typedef struct { LengthData *pszKey; LengthData *pszValue; } HttpHeader;
typedef struct {
    int32_t nTimeout, nReadTimeout, nWriteTimeout, nHeaderCount;
    HttpHeader *pHeaders;
    LengthData *pContent, *pszUrl, *pszTag;
    uint8_t KeepAlive, IsPost;
} HttpWebRequestStruct;
typedef struct {
    double TotalTime, NameLookupTime, ConnectTime, PreTransferTime, StartTransferTime, RedirectTime, AppConnectTime;
} CURLTimes;
typedef void (*StateCallback)(void *state);
typedef struct {
    HttpWebRequestStruct *pRequest;
    StateCallback cbOnResponseInfo, cbOnProgressChanged, cbOnFinished;
    int64_t llErrorCode, llTotalBytes, llBytesRead;
    LengthData *pResultBuffer;
    CURLTimes *pCURLTimes;
} HttpWebRequestStateStruct;
#pragma pack(pop)

typedef void *(*MemAlloc)(int nByteCount);
typedef void (*MemRelease)(void *ptr);
typedef void (*LogMessage)(void *ptr);

typedef struct Job {
    int nId;
    volatile int bAbort;
    HttpWebRequestStateStruct *pState;
    MemAlloc cbAlloc;
    char *pBuffer;
    size_t nSize, nCapacity;
    int64_t llLastReported;
    struct Job *pNext;
} Job;

static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
static Job *s_jobs = NULL;
static int s_nNextId = 1;
static int s_nRunning = 0;

static const char *DEFAULT_CONNECT_TO =
    "rc.remotehost.example::127.0.0.1:18480,rc.render-service.example::127.0.0.1:18480,img01.taopic.com::127.0.0.1:18480";

static struct curl_slist *append_entries(struct curl_slist *list, const char *entries)
{
    char *copy = strdup(entries);
    char *save = NULL;
    for (char *item = strtok_r(copy, ",", &save); item; item = strtok_r(NULL, ",", &save))
        if (*item)
            list = curl_slist_append(list, item);
    free(copy);
    return list;
}

/* The connect-to list: the setting's entries first (curl takes the first match), then the defaults. */
static struct curl_slist *connect_to_list(void)
{
    const char *setting = getenv("MINOLIX_CONNECT_TO");
    struct curl_slist *list = setting ? append_entries(NULL, setting) : NULL;
    return append_entries(list, DEFAULT_CONNECT_TO);
}

static size_t on_write(char *data, size_t size, size_t count, void *user)
{
    Job *job = (Job *)user;
    size_t n = size * count;
    if (job->nSize + n > job->nCapacity) {
        size_t cap = job->nCapacity ? job->nCapacity * 2 : 16384;
        while (cap < job->nSize + n)
            cap *= 2;
        char *p = realloc(job->pBuffer, cap);
        if (!p)
            return 0;
        job->pBuffer = p;
        job->nCapacity = cap;
    }
    memcpy(job->pBuffer + job->nSize, data, n);
    job->nSize += n;
    return n;
}

/* Reports the running byte count and the expected total; a nonzero return aborts the transfer. */
static int on_progress(void *user, curl_off_t dltotal, curl_off_t dlnow, curl_off_t ultotal, curl_off_t ulnow)
{
    Job *job = (Job *)user;
    (void)ultotal; (void)ulnow;
    if (dlnow != job->llLastReported) {
        job->llLastReported = dlnow;
        job->pState->llTotalBytes = dltotal;
        job->pState->llBytesRead = dlnow;
        if (job->pState->cbOnProgressChanged)
            job->pState->cbOnProgressChanged(job->pState);
    }
    return job->bAbort;
}

static void unlink_job(Job *job)
{
    pthread_mutex_lock(&s_lock);
    for (Job **pp = &s_jobs; *pp; pp = &(*pp)->pNext) {
        if (*pp == job) {
            *pp = job->pNext;
            break;
        }
    }
    s_nRunning--;
    pthread_mutex_unlock(&s_lock);
}

static void *run_job(void *arg)
{
    Job *job = (Job *)arg;
    HttpWebRequestStateStruct *state = job->pState;
    HttpWebRequestStruct *req = state->pRequest;
    CURL *curl = curl_easy_init();
    struct curl_slist *headers = NULL;
    struct curl_slist *connect_to = connect_to_list();
    char *url = strndup(req->pszUrl->pData, req->pszUrl->nLength);

    for (int i = 0; i < req->nHeaderCount; i++) {
        LengthData *key = req->pHeaders[i].pszKey, *value = req->pHeaders[i].pszValue;
        size_t len = key->nLength + value->nLength + 3;
        char *line = malloc(len);
        snprintf(line, len, "%.*s: %.*s", key->nLength, key->pData, value->nLength, value->pData);
        headers = curl_slist_append(headers, line);
        free(line);
    }
    if (!req->KeepAlive)
        headers = curl_slist_append(headers, "Connection: close");
    headers = curl_slist_append(headers, "Expect:");

    curl_easy_setopt(curl, CURLOPT_URL, url);
    curl_easy_setopt(curl, CURLOPT_HTTPHEADER, headers);
    curl_easy_setopt(curl, CURLOPT_CONNECT_TO, connect_to);
    curl_easy_setopt(curl, CURLOPT_NOSIGNAL, 1L);
    curl_easy_setopt(curl, CURLOPT_FOLLOWLOCATION, 1L);
    curl_easy_setopt(curl, CURLOPT_FAILONERROR, 1L);
    curl_easy_setopt(curl, CURLOPT_WRITEFUNCTION, on_write);
    curl_easy_setopt(curl, CURLOPT_WRITEDATA, job);
    curl_easy_setopt(curl, CURLOPT_NOPROGRESS, 0L);
    curl_easy_setopt(curl, CURLOPT_XFERINFOFUNCTION, on_progress);
    curl_easy_setopt(curl, CURLOPT_XFERINFODATA, job);
    if (req->nTimeout > 0)
        curl_easy_setopt(curl, CURLOPT_CONNECTTIMEOUT_MS, (long)req->nTimeout);
    long total = (long)req->nTimeout + req->nReadTimeout + req->nWriteTimeout;
    if (total > 0)
        curl_easy_setopt(curl, CURLOPT_TIMEOUT_MS, total);
    if (req->IsPost) {
        curl_easy_setopt(curl, CURLOPT_POST, 1L);
        if (req->pContent) {
            curl_easy_setopt(curl, CURLOPT_POSTFIELDSIZE, (long)req->pContent->nLength);
            curl_easy_setopt(curl, CURLOPT_POSTFIELDS, req->pContent->pData);
        } else {
            curl_easy_setopt(curl, CURLOPT_POSTFIELDSIZE, 0L);
            curl_easy_setopt(curl, CURLOPT_POSTFIELDS, "");
        }
    }

    CURLcode rc = curl_easy_perform(curl);

    CURLTimes *times = (CURLTimes *)job->cbAlloc(sizeof(CURLTimes));
    if (times) {
        curl_easy_getinfo(curl, CURLINFO_TOTAL_TIME, &times->TotalTime);
        curl_easy_getinfo(curl, CURLINFO_NAMELOOKUP_TIME, &times->NameLookupTime);
        curl_easy_getinfo(curl, CURLINFO_CONNECT_TIME, &times->ConnectTime);
        curl_easy_getinfo(curl, CURLINFO_PRETRANSFER_TIME, &times->PreTransferTime);
        curl_easy_getinfo(curl, CURLINFO_STARTTRANSFER_TIME, &times->StartTransferTime);
        curl_easy_getinfo(curl, CURLINFO_REDIRECT_TIME, &times->RedirectTime);
        curl_easy_getinfo(curl, CURLINFO_APPCONNECT_TIME, &times->AppConnectTime);
    }
    state->pCURLTimes = times;
    state->llErrorCode = rc;
    state->llBytesRead = (int64_t)job->nSize;
    state->llTotalBytes = (int64_t)job->nSize;
    state->pResultBuffer = NULL;
    if (rc == CURLE_OK && job->nSize > 0) {
        LengthData *result = (LengthData *)job->cbAlloc(sizeof(LengthData));
        result->nLength = (int32_t)job->nSize;
        result->pData = (char *)job->cbAlloc((int)job->nSize);
        memcpy(result->pData, job->pBuffer, job->nSize);
        state->pResultBuffer = result;
    }

    curl_slist_free_all(headers);
    curl_slist_free_all(connect_to);
    curl_easy_cleanup(curl);
    free(url);
    free(job->pBuffer);
    unlink_job(job);
    /* The managed side frees the request and the result from inside this callback. */
    state->cbOnFinished(state);
    free(job);
    return NULL;
}

void InitWebRequest(void)
{
    curl_global_init(CURL_GLOBAL_ALL);
}

/* Waits up to nMSTimeout for running requests (asking them to stop), then cleans up. */
void UnInitWebRequest(int nMSTimeout)
{
    pthread_mutex_lock(&s_lock);
    for (Job *job = s_jobs; job; job = job->pNext)
        job->bAbort = 1;
    pthread_mutex_unlock(&s_lock);
    for (int waited = 0; waited < nMSTimeout; waited += 10) {
        pthread_mutex_lock(&s_lock);
        int running = s_nRunning;
        pthread_mutex_unlock(&s_lock);
        if (running == 0)
            break;
        usleep(10000);
    }
}

/* Starts the request on a worker thread; returns its id (above zero) or 0 when refused. */
int DispatchWebRequest(void *pState, MemAlloc cbAlloc, MemRelease cbRelease, LogMessage cbLog)
{
    (void)cbRelease; (void)cbLog;
    HttpWebRequestStateStruct *state = (HttpWebRequestStateStruct *)pState;
    if (!state || !state->pRequest || !state->pRequest->pszUrl || !state->cbOnFinished || !cbAlloc)
        return 0;
    Job *job = calloc(1, sizeof(Job));
    job->pState = state;
    job->cbAlloc = cbAlloc;
    job->llLastReported = -1;
    pthread_mutex_lock(&s_lock);
    job->nId = s_nNextId++;
    job->pNext = s_jobs;
    s_jobs = job;
    s_nRunning++;
    int id = job->nId;
    pthread_mutex_unlock(&s_lock);

    pthread_t thread;
    pthread_attr_t attr;
    pthread_attr_init(&attr);
    pthread_attr_setdetachstate(&attr, PTHREAD_CREATE_DETACHED);
    if (pthread_create(&thread, &attr, run_job, job) != 0) {
        unlink_job(job);
        free(job);
        id = 0;
    }
    pthread_attr_destroy(&attr);
    return id;
}

/* Asks a running request to stop; it then finishes with CURLE_ABORTED_BY_CALLBACK. */
void AbortWebRequest(int nId)
{
    pthread_mutex_lock(&s_lock);
    for (Job *job = s_jobs; job; job = job->pNext)
        if (job->nId == nId)
            job->bAbort = 1;
    pthread_mutex_unlock(&s_lock);
}

/* Sends one HTTP GET to http://<server>/ and returns a text report; free it with WebFree. */
char *Ping(const char *server)
{
    char url[1024];
    char *text = malloc(1024);
    snprintf(url, sizeof url, "http://%s/", server ? server : "");
    CURL *curl = curl_easy_init();
    struct curl_slist *connect_to = connect_to_list();
    curl_easy_setopt(curl, CURLOPT_URL, url);
    curl_easy_setopt(curl, CURLOPT_CONNECT_TO, connect_to);
    curl_easy_setopt(curl, CURLOPT_NOSIGNAL, 1L);
    curl_easy_setopt(curl, CURLOPT_NOBODY, 1L);
    curl_easy_setopt(curl, CURLOPT_TIMEOUT_MS, 5000L);
    CURLcode rc = curl_easy_perform(curl);
    if (rc == CURLE_OK) {
        long code = 0;
        double seconds = 0;
        char *ip = NULL;
        curl_easy_getinfo(curl, CURLINFO_RESPONSE_CODE, &code);
        curl_easy_getinfo(curl, CURLINFO_TOTAL_TIME, &seconds);
        curl_easy_getinfo(curl, CURLINFO_PRIMARY_IP, &ip);
        snprintf(text, 1024, "Reply from %s (%s): HTTP %ld time=%.0fms", server, ip ? ip : "?", code, seconds * 1000.0);
    } else {
        snprintf(text, 1024, "Ping %s failed: %s", server, curl_easy_strerror(rc));
    }
    curl_slist_free_all(connect_to);
    curl_easy_cleanup(curl);
    return text;
}

void WebFree(void *pData)
{
    free(pData);
}
