/*
 * STAND-IN for the native meeting engine galviria.dll (and the two user32.dll calls that
 * GalviRiaCLI makes), so that GalviRiaCLI and its callers run off Windows.  It is not the engine:
 * there is no meeting server, no device, no codec and no screen.  It keeps the state that the
 * calls imply (devices, one room with its participants, layouts, screen share, live, IM history)
 * and answers from it, raising the registered callbacks as a running engine would.  Previews, the
 * room's render frame and the microphone's level are raised from a worker thread, as an engine's
 * capture threads would.  Built with gcc into libgalviria.so; GalviRiaCLI.dll.config maps the
 * DllImports to it under Mono.  Strings cross as UTF-8 pointer + byte length; every string handed
 * out is zero-padded to twice its length, since GalviRiaCLI reads len UTF-16 units from it.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct { int width, height; } SizeAPI;
typedef struct { int id; int64_t title; int title_len; } SourceAPI;
typedef struct { int type; int64_t name; int name_len; } LayoutAPI;
typedef struct {
    int64_t sessionId, mediaType, nickname;
    int sessionId_len, mediaType_len, nickname_len;
    int videoEnable, audioEnable;
    double x, y, w, h;
    int isAnchor, isScreenShare, enableDrag, isSelf;
    double width, height;
} HubAPI;
typedef struct { int code, enable, self; int64_t message, id; int message_len, id_len; } EventArgsAPI;
typedef struct { int left, top, right, bottom; } RECT;

typedef void (*cb_void)(void);
typedef void (*cb_int)(int);
typedef void (*cb_int_int)(int, int);
typedef void (*cb_str)(const char *, int);
typedef void (*cb_int_str)(int, const char *, int);
typedef void (*cb_args)(EventArgsAPI *);
typedef void (*cb_score)(const char *, int, int);
typedef void (*cb_msgs)(int, char **);

/* A string that is handed out: room for 255 bytes plus the padding GalviRiaCLI reads. */
typedef struct { char s[516]; } Str;
#define SOUT(str, p, l) do { *(p) = (str).s; *(l) = (int)strlen((str).s); } while (0)
static void put(Str *d, const char *s)
{
    size_t n = s ? strlen(s) : 0;
    memset(d->s, 0, sizeof d->s);
    memcpy(d->s, s, n > 255 ? 255 : n);
}

#define W 1280
#define H 720
#define MAXHUB 16
#define MAXMSG 100

typedef struct {
    Str sid, media, nick;
    int video, audio, anchor, share, drag, self;
    double x, y, w, h;
} Hub;

static pthread_mutex_t mtx;
static pthread_once_t once = PTHREAD_ONCE_INIT;
#define LOCK() pthread_mutex_lock(&mtx)
#define UNLOCK() pthread_mutex_unlock(&mtx)

/* callbacks */
static cb_int_str on_join; static cb_void on_render, on_preview, on_devices, on_ws; static cb_int on_intense, on_level;
static cb_void on_locations; static cb_args on_video, on_audio, on_start_live, on_stop_live;
static cb_str on_logout; static cb_int_int on_reconnecting, on_leave; static cb_score on_producer, on_consumer;
static void (*on_check_screen)(int, const char *, int);
static cb_int on_im_login, on_im_join; static cb_str on_im_message, on_im_member; static cb_msgs on_im_messages;

/* devices */
static const char *cam_names[] = { "USB 摄像头", "Integrated Camera" };
static const SizeAPI cam_res[2][3] = { { { 640, 480 }, { 1280, 720 } }, { { 320, 240 }, { 640, 480 }, { 1920, 1080 } } };
static const int cam_res_count[] = { 2, 3 };
static const char *in_names[] = { "麦克风 (USB Audio)", "Microphone Array" };
static const char *out_names[] = { "扬声器 (Realtek)", "Headphones" };
static Str dev_str[6];
static int cur_cam, in_index, out_index;
static SizeAPI cur_res = { 640, 480 };
static double in_volume = 0.5, out_volume = 0.5;

/* room */
static Str room_id, room_password, nick_name, user_id, session_id, role, live_status, version_str, download_str;
static int in_room, media_connected, live, layout, hub_count, share_type, share_source = -1;
static Hub hubs[MAXHUB];
static HubAPI hub_out[MAXHUB];
static Str layout_names[3];
static LayoutAPI layout_out[3];
static int session_counter;

/* screen share sources */
static const char *window_titles[] = { "会议纪要 - 记事本", "Browser" };
static Str source_str[3];
static SourceAPI source_out[2];

/* media buffers, filled by the worker thread */
static unsigned char *preview_buf, *render_buf;
static int preview_w, preview_h, frame_no;
static int preview_on, audio_in_on, audio_out_on, worker_running;

/* IM */
static Str im_user, im_nick, im_room;
static char *im_history[MAXMSG];
static int im_count;

static void init_once(void)
{
    pthread_mutexattr_t a;
    pthread_mutexattr_init(&a);
    pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&mtx, &a);
    put(&version_str, "1.0.0");
    put(&download_str, "");
    put(&layout_names[0], "宫格");
    put(&layout_names[1], "演讲者");
    put(&layout_names[2], "画中画");
}

/* ---------------------------------------------------------------- room state helpers */

static Hub *find_hub(const char *sid, const char *media)
{
    for (int i = 0; i < hub_count; i++)
        if (strcmp(hubs[i].sid.s, sid) == 0 && (!media || strcmp(hubs[i].media.s, media) == 0))
            return &hubs[i];
    return NULL;
}

static Hub *self_hub(void) { return find_hub(session_id.s, "video"); }

/* The local user's screen share: a hub of its own, with a session id of its own. */
static Hub *find_share(void)
{
    for (int i = 0; i < hub_count; i++) if (hubs[i].self && hubs[i].share) return &hubs[i];
    return NULL;
}

/* Lays the hubs out by the current layout: 0 grid, 1 speaker (anchor large, the rest in a
 * column on the right), 2 picture in picture (anchor full, the rest small along the bottom). */
static void relayout(void)
{
    int anchor = 0;
    for (int i = 0; i < hub_count; i++) if (hubs[i].anchor) { anchor = i; break; }
    if (layout == 0) {
        int cols = 1;
        while (cols * cols < hub_count) cols++;
        int rows = (hub_count + cols - 1) / cols;
        for (int i = 0; i < hub_count; i++) {
            hubs[i].w = 1.0 / cols; hubs[i].h = 1.0 / (rows ? rows : 1);
            hubs[i].x = (i % cols) * hubs[i].w; hubs[i].y = (i / cols) * hubs[i].h;
        }
        return;
    }
    int k = 0;
    for (int i = 0; i < hub_count; i++) {
        Hub *h = &hubs[i];
        if (i == anchor) { h->x = 0; h->y = 0; h->w = layout == 1 ? 0.8 : 1; h->h = 1; continue; }
        if (layout == 1) { h->x = 0.8; h->y = k * 0.2; h->w = 0.2; h->h = 0.2; }
        else { h->x = 0.75 - k * 0.25; h->y = 0.75; h->w = 0.25; h->h = 0.25; }
        k++;
    }
}

static void raise_locations(void) { if (on_locations) on_locations(); }

static void raise_media(cb_args cb, int enable, Hub *h, const char *message)
{
    if (!cb) return;
    EventArgsAPI a = { 200, enable, h->self, 0, 0, 0, 0 };
    Str msg; put(&msg, message);
    a.message = (int64_t)(intptr_t)msg.s; a.message_len = (int)strlen(msg.s);
    a.id = (int64_t)(intptr_t)h->sid.s; a.id_len = (int)strlen(h->sid.s);
    cb(&a);
}

/* A stream's quality score (0-10): the local user's streams are producers, others' consumers. */
static void raise_score(Hub *h, const char *kind, int enabled)
{
    cb_score cb = h->self ? on_producer : on_consumer;
    if (!cb || !media_connected) return;
    Str id; char tmp[600];
    snprintf(tmp, sizeof tmp, "%s-%s", h->sid.s, kind);
    put(&id, tmp);
    cb(id.s, (int)strlen(id.s), enabled ? 10 : 0);
}

static Hub *hub_from(HubAPI *u)
{
    return u ? find_hub((const char *)(intptr_t)u->sessionId, (const char *)(intptr_t)u->mediaType) : NULL;
}

/* ---------------------------------------------------------------- worker thread */

static void fill(unsigned char *buf, int w, int x0, int y0, int x1, int y1, unsigned b, unsigned g, unsigned r)
{
    for (int y = y0; y < y1; y++)
        for (int x = x0; x < x1; x++) {
            unsigned char *p = buf + ((size_t)y * w + x) * 4;
            p[0] = b; p[1] = g; p[2] = r; p[3] = 255;
        }
}

static void *worker(void *arg)
{
    (void)arg;
    for (;;) {
        LOCK();
        int preview = preview_on, ain = audio_in_on, aout = audio_out_on, media = media_connected && in_room;
        Hub *self = self_hub();
        int mic = media && self && self->audio;
        int intense_in = (int)(in_volume * 10), intense_out = (int)(out_volume * 10), level = (int)(in_volume * 32767);
        frame_no++;
        if (preview) {
            /* a moving vertical bar over a colour of the current camera */
            fill(preview_buf, preview_w, 0, 0, preview_w, preview_h, cur_cam ? 160 : 40, 90, cur_cam ? 40 : 160);
            int bx = (frame_no * 8) % preview_w;
            fill(preview_buf, preview_w, bx, 0, bx + 8 < preview_w ? bx + 8 : preview_w, preview_h, 255, 255, 255);
        }
        if (media) {
            /* each participant's tile in its own colour, grey where the video is off */
            fill(render_buf, W, 0, 0, W, H, 20, 20, 20);
            for (int i = 0; i < hub_count; i++) {
                Hub *h = &hubs[i];
                int c = h->video || h->share ? 60 + 60 * (i % 3) : 90;
                fill(render_buf, W, (int)(h->x * W) + 2, (int)(h->y * H) + 2, (int)((h->x + h->w) * W) - 2,
                     (int)((h->y + h->h) * H) - 2, c, h->video || h->share ? 200 - c : 90, 90);
            }
        }
        if (!preview && !ain && !aout && !media) { worker_running = 0; UNLOCK(); return NULL; }
        UNLOCK();
        if (preview && on_preview) on_preview();
        if (ain && on_intense) on_intense(intense_in);
        if (aout && on_intense) on_intense(intense_out);
        if (media && on_render) on_render();
        if (mic && on_level) on_level(level);
        usleep(50000);
    }
}

/* Called with the lock held after a flag went on. */
static void wake_worker(void)
{
    if (worker_running) return;
    pthread_t t;
    worker_running = 1;
    pthread_create(&t, NULL, worker, NULL);
    pthread_detach(t);
}

/* ---------------------------------------------------------------- devices */

void initVenueAPI(void) { pthread_once(&once, init_once); }
void initialize(void *hwnd, const char *appKey, const char *appSecret) { (void)hwnd; (void)appKey; (void)appSecret; initVenueAPI(); }
void initDevices(void) { initVenueAPI(); }
void initAudioDevices(void) { initVenueAPI(); if (on_devices) on_devices(); }

static void name_out(int slot, const char *name, char **p, int *l)
{
    LOCK(); put(&dev_str[slot], name); SOUT(dev_str[slot], p, l); UNLOCK();
}

int getDeviceNamesCount(void) { return 2; }
void getDeviceName(int i, char **p, int *l) { name_out(0, i >= 0 && i < 2 ? cam_names[i] : "", p, l); }
int getAudioInputNamesCount(void) { return 2; }
void getAudioInputName(int i, char **p, int *l) { name_out(2, i >= 0 && i < 2 ? in_names[i] : "", p, l); }
int getAudioOutputNamesCount(void) { return 2; }
void getAudioOutputName(int i, char **p, int *l) { name_out(4, i >= 0 && i < 2 ? out_names[i] : "", p, l); }

static int cam_index(const char *name)
{
    for (int i = 0; i < 2; i++) if (name && strcmp(name, cam_names[i]) == 0) return i;
    return -1;
}

void getDeviceSupportedResolution(const char *name, int *count, SizeAPI **res)
{
    int i = cam_index(name);
    *count = i < 0 ? 0 : cam_res_count[i];
    *res = i < 0 ? NULL : (SizeAPI *)cam_res[i];
}

static int supported(int cam, SizeAPI r)
{
    for (int i = 0; i < cam_res_count[cam]; i++)
        if (cam_res[cam][i].width == r.width && cam_res[cam][i].height == r.height) return 1;
    return 0;
}

static void set_camera(int i)
{
    LOCK();
    cur_cam = i;
    if (!supported(i, cur_res)) cur_res = cam_res[i][0];
    UNLOCK();
}

void setCurrentDevice(const char *name) { int i = cam_index(name); if (i >= 0) set_camera(i); }
/* Opens the device chosen with setCurrentDevice at the current resolution. */
void switchCamera(void)
{
    LOCK();
    if (preview_on && (preview_w != cur_res.width || preview_h != cur_res.height)) {
        free(preview_buf);
        preview_w = cur_res.width; preview_h = cur_res.height;
        preview_buf = calloc((size_t)preview_w * preview_h, 4);
    }
    UNLOCK();
}
void setCurrentResolution(SizeAPI *r) { LOCK(); if (r && supported(cur_cam, *r)) cur_res = *r; UNLOCK(); }
void setAudioInputIndex(uint16_t i) { if (i < 2) in_index = i; }
void setAudioOutputIndex(uint16_t i) { if (i < 2) out_index = i; }
void setAudioInVolume(double v) { in_volume = v; }
void setAudioOutVolume(double v) { out_volume = v; }

/* ---------------------------------------------------------------- previews and buffers */

void startPreview(void *wnd)
{
    (void)wnd;
    LOCK();
    if (preview_w != cur_res.width || preview_h != cur_res.height) {
        free(preview_buf);
        preview_w = cur_res.width; preview_h = cur_res.height;
        preview_buf = calloc((size_t)preview_w * preview_h, 4);
    }
    preview_on = 1;
    wake_worker();
    UNLOCK();
}
void stopPreview(void) { preview_on = 0; }
void startAudioInPreview(void *wnd) { (void)wnd; LOCK(); audio_in_on = 1; wake_worker(); UNLOCK(); }
void stopAudioInPreview(void) { audio_in_on = 0; }
void startAudioOutPreview(void *wnd) { (void)wnd; LOCK(); audio_out_on = 1; wake_worker(); UNLOCK(); }
void stopAudioOutPreview(void) { audio_out_on = 0; }
void getAudioOutLevel(void) { if (on_level) on_level((int)(out_volume * 32767)); }

void getPreviewBuffer(unsigned char **buf, int *w, int *h)
{
    LOCK(); *buf = preview_buf; *w = preview_buf ? preview_w : 0; *h = preview_buf ? preview_h : 0; UNLOCK();
}
void getRenderBuffer(unsigned char **buf, int *w, int *h)
{
    LOCK(); *buf = render_buf; *w = render_buf ? W : 0; *h = render_buf ? H : 0; UNLOCK();
}

/* ---------------------------------------------------------------- room */

void joinRoom(const char *roomid, const char *password, const char *username, int enableAudio, int enableVideo)
{
    initVenueAPI();
    if (!roomid || !*roomid || !username || !*username) {
        if (on_join) {
            Str m; put(&m, !roomid || !*roomid ? "房间号不能为空" : "昵称不能为空");
            on_join(400, m.s, (int)strlen(m.s));
        }
        return;
    }
    LOCK();
    char tmp[64];
    put(&room_id, roomid); put(&room_password, password); put(&nick_name, username);
    snprintf(tmp, sizeof tmp, "user-%d", ++session_counter); put(&user_id, tmp);
    snprintf(tmp, sizeof tmp, "session-%d", session_counter); put(&session_id, tmp);
    put(&role, "host"); put(&live_status, "0");
    in_room = 1; live = 0; share_source = -1; layout = 0;
    memset(hubs, 0, sizeof hubs);
    hub_count = 1;
    Hub *h = &hubs[0];
    h->sid = session_id; put(&h->media, "video"); h->nick = nick_name;
    h->audio = enableAudio != 0; h->video = enableVideo != 0; h->anchor = 1; h->drag = 1; h->self = 1;
    relayout();
    UNLOCK();
    if (on_join) on_join(200, "ok", 2);
    raise_locations();
}

void connectMediaServer(void)
{
    LOCK();
    if (!in_room) { UNLOCK(); return; }
    if (!render_buf) render_buf = calloc((size_t)W * H, 4);
    media_connected = 1;
    wake_worker();
    Hub *h = self_hub();
    UNLOCK();
    raise_score(h, "audio", h->audio);
    raise_score(h, "video", h->video);
}

void leaveRoom(void)
{
    LOCK();
    int was = in_room;
    in_room = 0; media_connected = 0; hub_count = 0; live = 0; share_source = -1;
    UNLOCK();
    if (was && on_leave) on_leave(session_counter, 0);
}

static void str_out(Str *s, char **p, int *l) { LOCK(); SOUT(*s, p, l); UNLOCK(); }
void getCurrentRoomId(char **p, int *l) { str_out(&room_id, p, l); }
void getRoomId(char **p, int *l) { str_out(&room_id, p, l); }
void getNickName(char **p, int *l) { str_out(&nick_name, p, l); }
void getUserId(char **p, int *l) { str_out(&user_id, p, l); }
void getSessionId(char **p, int *l) { str_out(&session_id, p, l); }
void getRole(char **p, int *l) { str_out(&role, p, l); }
void getLiveStatus(char **p, int *l) { str_out(&live_status, p, l); }
void getCurrentVersion(char **d, int *dl, char **v, int *vl) { initVenueAPI(); str_out(&download_str, d, dl); str_out(&version_str, v, vl); }

void getCurrentLocations(int *count, HubAPI **out)
{
    LOCK();
    for (int i = 0; i < hub_count; i++) {
        Hub *h = &hubs[i];
        HubAPI *a = &hub_out[i];
        a->sessionId = (int64_t)(intptr_t)h->sid.s; a->sessionId_len = (int)strlen(h->sid.s);
        a->mediaType = (int64_t)(intptr_t)h->media.s; a->mediaType_len = (int)strlen(h->media.s);
        a->nickname = (int64_t)(intptr_t)h->nick.s; a->nickname_len = (int)strlen(h->nick.s);
        a->videoEnable = h->video; a->audioEnable = h->audio;
        a->x = h->x; a->y = h->y; a->w = h->w; a->h = h->h;
        a->isAnchor = h->anchor; a->isScreenShare = h->share; a->enableDrag = h->drag; a->isSelf = h->self;
        a->width = W; a->height = H;
    }
    *count = hub_count;
    *out = hub_out;
    UNLOCK();
}

void getLayoutTypes(int *count, LayoutAPI **out)
{
    initVenueAPI();
    for (int i = 0; i < 3; i++) {
        layout_out[i].type = i;
        layout_out[i].name = (int64_t)(intptr_t)layout_names[i].s;
        layout_out[i].name_len = (int)strlen(layout_names[i].s);
    }
    *count = 3;
    *out = layout_out;
}
int getCurrentLayout(void) { return layout; }
void changeLayout(int type)
{
    if (type < 0 || type > 2) return;
    LOCK(); layout = type; relayout(); UNLOCK();
    raise_locations();
}

void setMasterUser(HubAPI *u)
{
    LOCK();
    Hub *m = hub_from(u);
    if (m) { for (int i = 0; i < hub_count; i++) hubs[i].anchor = &hubs[i] == m; relayout(); }
    UNLOCK();
    if (m) raise_locations();
}

void setUserLocation(HubAPI *u)
{
    LOCK();
    Hub *h = hub_from(u);
    if (h) { h->x = u->x; h->y = u->y; h->w = u->w; h->h = u->h; }
    UNLOCK();
    if (h) raise_locations();
}

void kickUser(HubAPI *u)
{
    LOCK();
    Hub *h = hub_from(u);
    int kicked_self = h && h->self && !h->share;
    if (h) {
        int i = (int)(h - hubs);
        memmove(&hubs[i], &hubs[i + 1], sizeof(Hub) * (size_t)(hub_count - i - 1));
        hub_count--;
        relayout();
    }
    UNLOCK();
    if (h) raise_locations();
    if (kicked_self) {
        /* the server ends the session of a user who is put out of the room */
        leaveRoom();
        Str m; put(&m, "您已被移出会议");
        if (on_logout) on_logout(m.s, (int)strlen(m.s));
    }
}

static void set_media(Hub *h, int video, int enable)
{
    if (!h) return;
    if (video) h->video = enable; else h->audio = enable;
    raise_media(video ? on_video : on_audio, enable, h, enable ? (video ? "视频已开启" : "音频已开启") : (video ? "视频已关闭" : "音频已关闭"));
    raise_score(h, video ? "video" : "audio", enable);
    raise_locations();
}

void setVoiceEnableSelf(int enable) { LOCK(); set_media(self_hub(), 0, enable); UNLOCK(); }
void setVideoEnableSelf(int enable) { LOCK(); set_media(self_hub(), 1, enable); UNLOCK(); }
void setVoiceEnable(HubAPI *u, int enable) { LOCK(); set_media(hub_from(u), 0, enable); UNLOCK(); }
void setVideoEnable(HubAPI *u, int enable) { LOCK(); set_media(hub_from(u), 1, enable); UNLOCK(); }
void setAllVoiceEnable(int enable)
{
    LOCK();
    for (int i = 0; i < hub_count; i++)
        if (!hubs[i].self && !hubs[i].share) set_media(&hubs[i], 0, enable);
    UNLOCK();
    raise_locations();
}

/* ---------------------------------------------------------------- screen share and live */

void getScreenSourceList(int *count, SourceAPI **out)
{
    LOCK();
    put(&source_str[0], "屏幕 1");
    source_out[0].id = 0; source_out[0].title = (int64_t)(intptr_t)source_str[0].s; source_out[0].title_len = (int)strlen(source_str[0].s);
    *count = 1; *out = source_out;
    UNLOCK();
}

void getWindowSourceList(int *count, SourceAPI **out)
{
    LOCK();
    for (int i = 0; i < 2; i++) {
        put(&source_str[1 + i], window_titles[i]);
        source_out[i].id = 101 + i;
        source_out[i].title = (int64_t)(intptr_t)source_str[1 + i].s;
        source_out[i].title_len = (int)strlen(source_str[1 + i].s);
    }
    *count = 2; *out = source_out;
    UNLOCK();
}

void checkStartScreenShare(void)
{
    if (!on_check_screen) return;
    if (in_room) on_check_screen(1, "", 0);
    else { Str m; put(&m, "未在会议中，不能共享屏幕"); on_check_screen(0, m.s, (int)strlen(m.s)); }
}

/* type 0 is a window (ids 101, 102), 1 a screen (id 0). */
static int valid_source(int type, intptr_t id) { return type == 1 ? id == 0 : id == 101 || id == 102; }

void connectScreenShare(int type, void *source)
{
    LOCK();
    Hub *self = self_hub();
    if (!self || !valid_source(type, (intptr_t)source) || hub_count >= MAXHUB || find_share()) { UNLOCK(); return; }
    Hub *h = &hubs[hub_count++];
    char sid[600];
    memset(h, 0, sizeof *h);
    snprintf(sid, sizeof sid, "%s-share", session_id.s);
    put(&h->sid, sid); put(&h->media, "share_screen"); h->nick = nick_name;
    h->share = 1; h->self = 1; h->video = 1;
    for (int i = 0; i < hub_count; i++) hubs[i].anchor = &hubs[i] == h;
    share_type = type; share_source = (int)(intptr_t)source;
    relayout();
    UNLOCK();
    raise_score(h, "share", 1);
    raise_locations();
}

void switchScreenSource(int type, void *source)
{
    LOCK();
    int ok = share_source >= 0 && valid_source(type, (intptr_t)source);
    if (ok) { share_type = type; share_source = (int)(intptr_t)source; }
    UNLOCK();
    if (ok) raise_locations();
}

int isScreenConnected(void) { return find_share() != NULL; }

void stopScreenShare(void)
{
    LOCK();
    Hub *h = find_share();
    if (h) {
        int i = (int)(h - hubs);
        memmove(&hubs[i], &hubs[i + 1], sizeof(Hub) * (size_t)(hub_count - i - 1));
        hub_count--;
        if (self_hub()) self_hub()->anchor = 1;
        relayout();
    }
    share_source = -1;
    UNLOCK();
    if (h) raise_locations();
}

static void set_live(int on, cb_args cb)
{
    LOCK();
    live = on; put(&live_status, on ? "1" : "0");
    Hub *self = self_hub();
    UNLOCK();
    if (cb && self) raise_media(cb, on, self, on ? "直播已开始" : "直播已结束");
}
void startLive(void) { set_live(1, on_start_live); }
void stopLive(void) { set_live(0, on_stop_live); }

/* ---------------------------------------------------------------- registration */

void RegisterOnjoinRoom(cb_int_str f) { on_join = f; }
void RegisterOnRenderFrame(cb_void f) { on_render = f; }
void RegisterOnPreviewFrame(cb_void f) { on_preview = f; }
void RegisterOnAudioPreviewIntense(cb_int f) { on_intense = f; }
void RegisterOnUpdateLocations(cb_void f) { on_locations = f; }
void RegisterOnVideoEnableChange(cb_args f) { on_video = f; }
void RegisterOnAudioEnableChange(cb_args f) { on_audio = f; }
void RegisterOnLogout(cb_str f) { on_logout = f; }
void RegisterOnCheckStartScreen(void (*f)(int, const char *, int)) { on_check_screen = f; }
void RegisterOnWsDisconneted(cb_void f) { on_ws = f; }
void RegisterOnReconnecting(cb_int_int f) { on_reconnecting = f; }
void RegisterOnAudioDeviceListInited(cb_void f) { on_devices = f; }
void RegisterOnStartLive(cb_args f) { on_start_live = f; }
void RegisterOnStopLive(cb_args f) { on_stop_live = f; }
void RegisterOnGetAudioLevel(cb_int f) { on_level = f; }
void RegisterOnLeaveRoom(cb_int_int f) { on_leave = f; }
void RegisterOnProducerScoreChange(cb_score f) { on_producer = f; }
void RegisterOnConsumerScoreChange(cb_score f) { on_consumer = f; }

/* ---------------------------------------------------------------- IM */

void IM_InitSDK(void) { initVenueAPI(); }
void IM_Login(const char *userid, const char *nickname)
{
    put(&im_user, userid); put(&im_nick, nickname);
    if (on_im_login) on_im_login(0);
}
void IM_JoinRoom(const char *roomid)
{
    LOCK();
    if (strcmp(im_room.s, roomid) != 0) {
        for (int i = 0; i < im_count; i++) free(im_history[i]);
        im_count = 0;
    }
    put(&im_room, roomid);
    UNLOCK();
    if (on_im_join) on_im_join(1);
    if (on_im_member) on_im_member(im_nick.s, (int)strlen(im_nick.s));
}
void IM_LeaveRoom(void) { LOCK(); put(&im_room, ""); UNLOCK(); }

int IM_SendTextMessage(const char *message, int online)
{
    (void)online;
    if (!message || !im_room.s[0]) return 0;
    size_t n = strlen(message);
    char *copy = calloc(2 * n + 4, 1);      /* read up to a UTF-16 zero, so padded */
    memcpy(copy, message, n);
    LOCK();
    if (im_count == MAXMSG) { free(im_history[0]); memmove(im_history, im_history + 1, sizeof(char *) * (MAXMSG - 1)); im_count--; }
    im_history[im_count++] = copy;
    UNLOCK();
    if (on_im_message) on_im_message(copy, (int)n);
    return 1;
}

void IM_GetRoomMessages(int count)
{
    LOCK();
    if (count > im_count) count = im_count;
    if (count < 0) count = 0;
    char **list = im_history + (im_count - count);
    if (on_im_messages) on_im_messages(count, list);
    UNLOCK();
}

void RegisterOnIMLogin(cb_int f) { on_im_login = f; }
void RegisterOnIMJoinRoom(cb_int f) { on_im_join = f; }
void RegisterOnReceiveMessage(cb_str f) { on_im_message = f; }
void RegisterOnGetRoomMessages(cb_msgs f) { on_im_messages = f; }
void RegisterOnMemberJoin(cb_str f) { on_im_member = f; }

/* ---------------------------------------------------------------- user32 */

/* Every window source has a fixed client area; nothing is drawn into the picture. */
int GetClientRect(void *hwnd, RECT *r)
{
    (void)hwnd;
    r->left = 0; r->top = 0; r->right = 320; r->bottom = 200;
    return 1;
}
int PrintWindow(void *hwnd, void *hdc, int flags) { (void)hwnd; (void)hdc; (void)flags; return 1; }
