/*
 * Stand-in for the FTDI libraries (D2XX "ftd2xx", FTCJTAG "ftcjtag", libMPSSE SPI and "ftcspi")
 * and for the APS board behind them, so the C# code runs without Windows and without hardware.
 * One source, built under the four library names by the Makefile.
 *
 * Settings, read on every call:
 *   APS_STUB_BOARDS      comma-separated board serials (default "APS00001"); board S shows as chip
 *                        S+"A" ("Intel(R)APS A": SPI and JTAG) and chip S+"B" ("Intel(R)APS B":
 *                        register access and EEPROM user area)
 *   APS_STUB_DIR         state folder (default $TMPDIR or /tmp, + "/aps_stub")
 *   APS_STUB_FW_VERSION  6 hex digits register 0x80 reads until it is written (default 030100)
 *   APS_STUB_FLASH_SIZE  bytes per flash chip (default 1048576; 4 KiB sectors, 256-byte pages)
 * State, read on every call and written on every change (separate processes see one board):
 *   <dir>/<board>/registers.txt  one line per written register, "80 = 030100" (hex op = d2 d1 d0)
 *   <dir>/<board>/eeprom.txt     hex of the 64-byte EEPROM user area of the B chip
 *   <dir>/<board>/flash1.bin, flash2.bin  the two SPI flash chips, erased bytes are 0xFF
 *   <dir>/stub.log               append-only, "<ms since epoch> <chip serial> <event>" per line
 * Only the write-enable latch and the JTAG registers live in memory (per process).
 */
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <unistd.h>

typedef uint32_t u32;
typedef uint8_t u8;

enum { OK, INVALID_HANDLE, DEVICE_NOT_FOUND, DEVICE_NOT_OPENED, IO_ERROR, INVALID_PARAMETER = 6,
       NOT_SUPPORTED = 17, INVALID_DEVICE_NAME_INDEX = 22, TOO_MANY_DEVICES = 28, INVALID_CLOCK_DIVISOR,
       NULL_WRITE_DATA_BUFFER_POINTER, NULL_READ_DATA_BUFFER_POINTER, INVALID_NUMBER_BITS,
       NUMBER_BYTES_TOO_SMALL, INVALID_TAP_CONTROLLER_STATE, STATUS_COUNT };

static const char *status_text[STATUS_COUNT] = {
  "OK", "Invalid handle", "Device not found", "Device not opened", "I/O error",
  "Insufficient resources", "Invalid parameter", "Invalid baud rate", "Device not opened for erase",
  "Device not opened for write", "Failed to write device", "EEPROM read failed",
  "EEPROM write failed", "EEPROM erase failed", "EEPROM not present", "EEPROM not programmed",
  "Invalid arguments", "Not supported", "Other error", "Device list not ready",
  "Failed to complete command", "Failed to synchronize the MPSSE", "Device index out of range",
  "Null device name buffer pointer", "Device name buffer too small", "Invalid device name",
  "Invalid location ID", "Device in use", "Too many devices", "Invalid clock divisor",
  "Null write data buffer pointer", "Null read data buffer pointer", "Invalid number of bits",
  "Number of bytes too small for the number of bits", "Invalid TAP controller state" };

#define MAX_BOARDS 16
#define UA_SIZE 64
#define PAGE 256
#define FT2232H_ID 0x04036010u

typedef struct { u32 Flags, Type, ID, LocId; char SerialNumber[16], Description[64]; void *ftHandle; } d2xx_node;
typedef struct { u32 Flags, Type, ID, LocId; char SerialNumber[16], Description[64]; void *handle; } mpsse_node;
typedef struct { u32 ClockRate; u8 LatencyTimer; u32 ConfigOptions, Pins; uint16_t Reserved; } channel_config;

enum { K_D2XX = 1, K_SPI, K_JTAG };
static struct handle {
  int kind; char board[16]; char chip;            /* chip 'A' or 'B' */
  u8 out[256]; u32 out_len;                       /* D2XX: bytes waiting for FT_Read */
  u32 options; int cs, tx_flash; u8 *tx; size_t tx_len, rd_pos; /* SPI transaction */
} H[64];

static struct board_mem { char board[16]; int wel[3]; u8 *bits[2]; u32 nbits[2]; } M[MAX_BOARDS];

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static void unlock_(int *p) { (void)p; pthread_mutex_unlock(&mu); }
#define LOCKED pthread_mutex_lock(&mu); int guard_ __attribute__((cleanup(unlock_))) = 0; (void)guard_

/* ---------- settings and files ---------- */

static void state_dir(char *p, size_t n)
{
  const char *d = getenv("APS_STUB_DIR"), *t = getenv("TMPDIR");
  if (d && *d) snprintf(p, n, "%s", d);
  else snprintf(p, n, "%s/aps_stub", t && *t ? t : "/tmp");
}

static void board_path(char *p, size_t n, const char *board, const char *file)
{
  char d[1024];
  state_dir(d, sizeof d);
  snprintf(p, n, "%s/%s/%s", d, board, file);
}

static long flash_size(void)
{
  const char *s = getenv("APS_STUB_FLASH_SIZE");
  long v = s ? strtol(s, NULL, 0) : 0;
  return v > 0 ? v : 1048576;
}

static void mkdirs(const char *path)
{
  char p[1024];
  snprintf(p, sizeof p, "%s", path);
  for (char *s = p + 1; *s; s++)
    if (*s == '/') { *s = 0; mkdir(p, 0755); *s = '/'; }
  mkdir(p, 0755);
}

static void logf_(const char *chip, const char *fmt, ...)
{
  char p[1100];
  struct timeval tv;
  state_dir(p, 1024);
  mkdirs(p);
  strcat(p, "/stub.log");
  FILE *f = fopen(p, "a");
  if (!f) return;
  gettimeofday(&tv, NULL);
  fprintf(f, "%lld %s ", (long long)tv.tv_sec * 1000 + tv.tv_usec / 1000, chip);
  va_list ap;
  va_start(ap, fmt);
  vfprintf(f, fmt, ap);
  va_end(ap);
  fputc('\n', f);
  fclose(f);
}

/* Writes a whole text file through a temporary file, so a reader never sees half of it. */
static int write_text(const char *path, const char *text)
{
  char tmp[1100];
  snprintf(tmp, sizeof tmp, "%s.%d.tmp", path, (int)getpid());
  FILE *f = fopen(tmp, "w");
  if (!f) return IO_ERROR;
  fputs(text, f);
  if (fclose(f) != 0 || rename(tmp, path) != 0) return IO_ERROR;
  return OK;
}

/* regs[op] = d2d1d0 as 24 bits, or -1 when registers.txt has no line for op. */
static void read_regs(const char *board, long regs[256])
{
  char p[1100], line[256];
  unsigned op; long v;
  for (int i = 0; i < 256; i++) regs[i] = -1;
  board_path(p, sizeof p, board, "registers.txt");
  FILE *f = fopen(p, "r");
  if (!f) return;
  while (fgets(line, sizeof line, f))
    if (sscanf(line, " %x = %lx", &op, &v) == 2 && op < 256) regs[op] = v & 0xFFFFFF;
  fclose(f);
}

static int write_regs(const char *board, const long regs[256])
{
  char p[1100], text[256 * 16] = "", *t = text;
  for (int i = 0; i < 256; i++)
    if (regs[i] >= 0) t += sprintf(t, "%02X = %06lX\n", i, regs[i]);
  board_path(p, sizeof p, board, "registers.txt");
  return write_text(p, text);
}

static void read_ee(const char *board, u8 ua[UA_SIZE])
{
  char p[1100];
  int c, n = 0;
  memset(ua, 0, UA_SIZE);
  board_path(p, sizeof p, board, "eeprom.txt");
  FILE *f = fopen(p, "r");
  if (!f) return;
  while (n < UA_SIZE * 2 && (c = fgetc(f)) != EOF) {
    int v = c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
    if (v >= 0) { ua[n / 2] |= n % 2 ? v : v << 4; n++; }
  }
  fclose(f);
}

static int write_ee(const char *board, const u8 ua[UA_SIZE])
{
  char p[1100], text[UA_SIZE * 2 + 2];
  for (int i = 0; i < UA_SIZE; i++) sprintf(text + 2 * i, "%02X", ua[i]);
  strcat(text, "\n");
  board_path(p, sizeof p, board, "eeprom.txt");
  return write_text(p, text);
}

/* Opens flashN.bin, first growing it with 0xFF up to APS_STUB_FLASH_SIZE. */
static int flash_fd(const char *board, int chip)
{
  char p[1100], name[16];
  struct stat st;
  u8 ff[4096];
  snprintf(name, sizeof name, "flash%d.bin", chip);
  board_path(p, sizeof p, board, name);
  int fd = open(p, O_RDWR | O_CREAT, 0644);
  if (fd < 0 || fstat(fd, &st) != 0) return -1;
  memset(ff, 0xFF, sizeof ff);
  for (long off = st.st_size, size = flash_size(); off < size; off += sizeof ff)
    if (pwrite(fd, ff, size - off < (long)sizeof ff ? size - off : (long)sizeof ff, off) < 0) break;
  return fd;
}

/* Reads (write == 0) or writes n bytes of a flash chip at off, wrapping at the chip size. */
static int flash_io(const char *board, int chip, long off, u8 *buf, long n, int write)
{
  long size = flash_size();
  int fd = flash_fd(board, chip);
  if (fd < 0) return IO_ERROR;
  while (n > 0) {
    off %= size;
    long chunk = n < size - off ? n : size - off;
    ssize_t r = write ? pwrite(fd, buf, chunk, off) : pread(fd, buf, chunk, off);
    if (r < 0) { close(fd); return IO_ERROR; }
    if (!write) memset(buf + r, 0xFF, chunk - r);
    buf += chunk; off += chunk; n -= chunk;
  }
  close(fd);
  return OK;
}

/* Fills b with the board serials and makes sure each board has its folder and files. */
static int boards(char b[MAX_BOARDS][16])
{
  const char *e = getenv("APS_STUB_BOARDS");
  char list[1024], p[1100], *save = NULL;
  struct stat st;
  int n = 0;
  snprintf(list, sizeof list, "%s", e && *e ? e : "APS00001");
  for (char *s = strtok_r(list, ", \t", &save); s && n < MAX_BOARDS; s = strtok_r(NULL, ", \t", &save)) {
    snprintf(b[n], 15, "%s", s);
    board_path(p, sizeof p, b[n], "");
    mkdirs(p);
    board_path(p, sizeof p, b[n], "registers.txt");
    if (stat(p, &st) != 0) write_text(p, "");
    board_path(p, sizeof p, b[n], "eeprom.txt");
    if (stat(p, &st) != 0) { u8 ua[UA_SIZE] = {0}; write_ee(b[n], ua); }
    for (int c = 1; c <= 2; c++) { int fd = flash_fd(b[n], c); if (fd >= 0) close(fd); }
    n++;
  }
  return n;
}

static struct board_mem *mem(const char *board)
{
  for (int i = 0; i < MAX_BOARDS; i++)
    if (!M[i].board[0] || !strcmp(M[i].board, board)) { strcpy(M[i].board, board); return &M[i]; }
  return &M[MAX_BOARDS - 1];
}

/* ---------- handles and the device list ---------- */

static struct handle *get(uintptr_t h, int kind)
{
  return h >= 1 && h <= 64 && H[h - 1].kind == kind ? &H[h - 1] : NULL;
}

/* Takes a free slot for chip of board; 0 when this library already has that chip open. */
static u32 open_handle(int kind, const char *board, char chip, u32 *status)
{
  int free_slot = -1;
  for (int i = 63; i >= 0; i--) {
    if (!H[i].kind) free_slot = i;
    else if (H[i].kind == kind && H[i].chip == chip && !strcmp(H[i].board, board)) { *status = DEVICE_NOT_OPENED; return 0; }
  }
  if (free_slot < 0) { *status = TOO_MANY_DEVICES; return 0; }
  memset(&H[free_slot], 0, sizeof H[0]);
  H[free_slot].kind = kind;
  H[free_slot].chip = chip;
  strcpy(H[free_slot].board, board);
  *status = OK;
  return free_slot + 1;
}

static uintptr_t find_open(int kind, const char *board, char chip)
{
  for (int i = 0; i < 64; i++)
    if (H[i].kind == kind && H[i].chip == chip && !strcmp(H[i].board, board)) return i + 1;
  return 0;
}

static const char *chip_sn(const struct handle *d)
{
  static char sn[20];
  snprintf(sn, sizeof sn, "%s%c", d->board, d->chip);
  return sn;
}

/* Chip index: board index * 2, + 1 for the B chip. */
static void fill_node(const char *board, int b, char chip, u32 *flags, u32 *type, u32 *id, u32 *loc, char *sn, char *desc)
{
  *flags = 2; /* high speed */
  *type = 6;  /* FT2232H */
  *id = FT2232H_ID;
  *loc = 0x100 * (b + 1) + (chip == 'A' ? 1 : 2);
  snprintf(sn, 16, "%s%c", board, chip);
  snprintf(desc, 64, "Intel(R)APS %c", chip);
}

/* ---------- D2XX: register access and EEPROM on the B chip ---------- */

u32 FT_CreateDeviceInfoList(u32 *num)
{
  LOCKED;
  char b[MAX_BOARDS][16];
  if (!num) return INVALID_PARAMETER;
  *num = 2 * boards(b);
  return OK;
}

u32 FT_GetDeviceInfoList(d2xx_node *dest, u32 *num)
{
  LOCKED;
  char b[MAX_BOARDS][16];
  if (!dest || !num) return INVALID_PARAMETER;
  u32 n = 2 * boards(b);
  if (*num && *num < n) n = *num;
  for (u32 i = 0; i < n; i++) {
    d2xx_node *d = &dest[i];
    char chip = i % 2 ? 'B' : 'A';
    fill_node(b[i / 2], i / 2, chip, &d->Flags, &d->Type, &d->ID, &d->LocId, d->SerialNumber, d->Description);
    uintptr_t h = find_open(K_D2XX, b[i / 2], chip);
    d->Flags |= h ? 1 : 0;
    d->ftHandle = (void *)h;
  }
  *num = n;
  return OK;
}

u32 FT_OpenEx(void *arg, u32 flags, void **handle)
{
  LOCKED;
  char b[MAX_BOARDS][16], sn[32];
  if (!arg || !handle) return INVALID_PARAMETER;
  if (flags != 1) return NOT_SUPPORTED; /* only FT_OPEN_BY_SERIAL_NUMBER */
  int n = boards(b);
  for (int i = 0; i < 2 * n; i++) {
    snprintf(sn, sizeof sn, "%s%c", b[i / 2], i % 2 ? 'B' : 'A');
    if (!strcmp(sn, (const char *)arg)) {
      u32 status;
      *handle = (void *)(uintptr_t)open_handle(K_D2XX, b[i / 2], i % 2 ? 'B' : 'A', &status);
      return status;
    }
  }
  return DEVICE_NOT_FOUND;
}

u32 FT_Close(void *h)
{
  LOCKED;
  struct handle *d = get((uintptr_t)h, K_D2XX);
  if (!d) return INVALID_HANDLE;
  d->kind = 0;
  return OK;
}

/* [op, d2, d1, d0] stores d2 d1 d0 under op; [op] queues the 3 stored bytes of op for FT_Read. */
u32 FT_Write(void *h, void *buf, u32 size, u32 *written)
{
  LOCKED;
  struct handle *d = get((uintptr_t)h, K_D2XX);
  u8 *p = buf;
  long regs[256];
  if (!d) return INVALID_HANDLE;
  if (d->chip != 'B') return NOT_SUPPORTED;
  if (!buf || !written || (size != 1 && size != 4)) return INVALID_PARAMETER;
  *written = 0;
  read_regs(d->board, regs);
  if (size == 4) {
    regs[p[0]] = (long)p[1] << 16 | p[2] << 8 | p[3];
    if (write_regs(d->board, regs) != OK) return IO_ERROR;
    logf_(chip_sn(d), "W %02X = %06lX", p[0], regs[p[0]]);
  } else {
    long v = regs[p[0]];
    if (v < 0 && p[0] == 0x80) {
      const char *fw = getenv("APS_STUB_FW_VERSION");
      v = strtol(fw && *fw ? fw : "030100", NULL, 16) & 0xFFFFFF;
    }
    if (v < 0) v = 0;
    if (d->out_len + 3 > sizeof d->out) return IO_ERROR;
    d->out[d->out_len++] = v >> 16;
    d->out[d->out_len++] = v >> 8;
    d->out[d->out_len++] = v;
  }
  *written = size;
  return OK;
}

/* Returns what is waiting (fewer bytes than asked when nothing more is, as after a timeout). */
u32 FT_Read(void *h, void *buf, u32 size, u32 *read)
{
  LOCKED;
  struct handle *d = get((uintptr_t)h, K_D2XX);
  if (!d) return INVALID_HANDLE;
  if (!buf || !read) return INVALID_PARAMETER;
  u32 n = size < d->out_len ? size : d->out_len;
  memcpy(buf, d->out, n);
  memmove(d->out, d->out + n, d->out_len - n);
  d->out_len -= n;
  *read = n;
  return OK;
}

u32 FT_EE_UASize(void *h, u32 *size)
{
  LOCKED;
  struct handle *d = get((uintptr_t)h, K_D2XX);
  if (!d) return INVALID_HANDLE;
  if (!size) return INVALID_PARAMETER;
  *size = UA_SIZE;
  return OK;
}

u32 FT_EE_UARead(void *h, u8 *data, u32 len, u32 *read)
{
  LOCKED;
  struct handle *d = get((uintptr_t)h, K_D2XX);
  u8 ua[UA_SIZE];
  if (!d) return INVALID_HANDLE;
  if (d->chip != 'B') return NOT_SUPPORTED;
  if (!data || !read) return INVALID_PARAMETER;
  read_ee(d->board, ua);
  *read = len < UA_SIZE ? len : UA_SIZE;
  memcpy(data, ua, *read);
  return OK;
}

u32 FT_EE_UAWrite(void *h, u8 *data, u32 len)
{
  LOCKED;
  struct handle *d = get((uintptr_t)h, K_D2XX);
  u8 ua[UA_SIZE];
  char hex[UA_SIZE * 2 + 1] = "";
  if (!d) return INVALID_HANDLE;
  if (d->chip != 'B') return NOT_SUPPORTED;
  if (!data || len > UA_SIZE) return INVALID_PARAMETER;
  read_ee(d->board, ua);
  memcpy(ua, data, len);
  if (write_ee(d->board, ua) != OK) return IO_ERROR;
  for (u32 i = 0; i < len; i++) sprintf(hex + 2 * i, "%02X", data[i]);
  logf_(chip_sn(d), "EEPROM W %s", hex);
  return OK;
}

u32 FT_Rescan(void)
{
  return OK;
}

/* ---------- libMPSSE SPI on the A chip: two SPI NOR flash chips ---------- */

void Init_libMPSSE(void) {}
void Cleanup_libMPSSE(void) {}

u32 SPI_GetNumChannels(u32 *num)
{
  LOCKED;
  char b[MAX_BOARDS][16];
  if (!num) return INVALID_PARAMETER;
  *num = boards(b);
  return OK;
}

u32 SPI_GetChannelInfo(u32 index, mpsse_node *info)
{
  LOCKED;
  char b[MAX_BOARDS][16];
  if (!info) return INVALID_PARAMETER;
  if (index >= (u32)boards(b)) return INVALID_DEVICE_NAME_INDEX;
  fill_node(b[index], index, 'A', &info->Flags, &info->Type, &info->ID, &info->LocId, info->SerialNumber, info->Description);
  info->handle = (void *)find_open(K_SPI, b[index], 'A');
  info->Flags |= info->handle ? 1 : 0;
  return OK;
}

u32 SPI_OpenChannel(u32 index, u32 *handle)
{
  LOCKED;
  char b[MAX_BOARDS][16];
  u32 status;
  if (!handle) return INVALID_PARAMETER;
  if (index >= (u32)boards(b)) return INVALID_DEVICE_NAME_INDEX;
  *handle = open_handle(K_SPI, b[index], 'A', &status);
  return status;
}

u32 SPI_InitChannel(u32 h, channel_config *config)
{
  LOCKED;
  struct handle *d = get(h, K_SPI);
  if (!d) return INVALID_HANDLE;
  if (!config) return INVALID_PARAMETER;
  d->options = config->ConfigOptions;
  return OK;
}

u32 SPI_CloseChannel(u32 h)
{
  LOCKED;
  struct handle *d = get(h, K_SPI);
  if (!d) return INVALID_HANDLE;
  free(d->tx);
  d->kind = 0;
  return OK;
}

u32 SPI_ChangeCS(u32 h, u32 options)
{
  LOCKED;
  struct handle *d = get(h, K_SPI);
  if (!d) return INVALID_HANDLE;
  d->options = options;
  return OK;
}

u32 SPI_IsBusy(u32 h, int *state)
{
  LOCKED;
  if (!get(h, K_SPI)) return INVALID_HANDLE;
  if (!state) return INVALID_PARAMETER;
  *state = 0;
  return OK;
}

u32 FT_WriteGPIO(u32 h, u8 dir, u8 value)
{
  LOCKED;
  struct handle *d = get(h, K_SPI);
  if (!d) return INVALID_HANDLE;
  logf_(chip_sn(d), "GPIO dir=%02X value=%02X", dir, value);
  return OK;
}

static void spi_begin(struct handle *d)
{
  u32 cs = d->options & 0x1C;
  d->cs = 1;
  d->tx_len = d->rd_pos = 0;
  d->tx_flash = cs == 0x0C ? 1 : cs == 0x10 ? 2 : 0;
}

/* Chip select released: write enable/disable, program and erase take effect now. */
static u32 spi_end(struct handle *d)
{
  struct board_mem *m = mem(d->board);
  int f = d->tx_flash, *wel = &m->wel[f];
  u8 *t = d->tx;
  long size = flash_size(), addr = d->tx_len >= 4 ? (long)t[1] << 16 | t[2] << 8 | t[3] : 0, len = 0;
  u32 status = OK;
  d->cs = 0;
  if (!f || !d->tx_len) return OK;
  switch (t[0]) {
  case 0x06: *wel = 1; return OK;
  case 0x04: *wel = 0; return OK;
  case 0x02: if (d->tx_len < 4) return OK; break;
  case 0x20: len = 4096; break;
  case 0xD8: len = 65536; break;
  case 0xC7: case 0x60: len = size; addr = 0; break;
  default: return OK;
  }
  if (!*wel) { logf_(chip_sn(d), "FLASH%d %02X %06lX ignored: write not enabled", f, t[0], addr); return OK; }
  *wel = 0;
  addr %= size;
  if (t[0] == 0x02) {
    u8 page[PAGE];
    long base = addr & ~(long)(PAGE - 1);
    if ((status = flash_io(d->board, f, base, page, PAGE, 0)) != OK) return status;
    for (size_t i = 4; i < d->tx_len; i++) page[(addr + i - 4) % PAGE] &= t[i];
    status = flash_io(d->board, f, base, page, PAGE, 1);
    logf_(chip_sn(d), "FLASH%d PROGRAM %06lX %ld", f, addr, (long)d->tx_len - 4);
  } else {
    u8 *ff = malloc(len);
    if (!ff) return IO_ERROR;
    memset(ff, 0xFF, len);
    addr -= addr % len;
    status = flash_io(d->board, f, addr, ff, len, 1);
    free(ff);
    logf_(chip_sn(d), "FLASH%d ERASE %06lX %ld", f, addr, len);
  }
  return status;
}

u32 SPI_Write(u32 h, u8 *buf, u32 size, u32 *done, u32 options)
{
  LOCKED;
  struct handle *d = get(h, K_SPI);
  size_t n = options & 1 ? (size + 7) / 8 : size;
  if (!d) return INVALID_HANDLE;
  if (!done || (n && !buf)) return INVALID_PARAMETER;
  if ((options & 2) && !d->cs) spi_begin(d);
  if (d->cs && n) {
    u8 *t = realloc(d->tx, d->tx_len + n);
    if (!t) return IO_ERROR;
    memcpy(t + d->tx_len, buf, n);
    d->tx = t;
    d->tx_len += n;
  }
  *done = size;
  return options & 4 ? spi_end(d) : OK;
}

u32 SPI_Read(u32 h, u8 *buf, u32 size, u32 *done, u32 options)
{
  LOCKED;
  struct handle *d = get(h, K_SPI);
  size_t n = options & 1 ? (size + 7) / 8 : size;
  if (!d) return INVALID_HANDLE;
  if (!done || (n && !buf)) return INVALID_PARAMETER;
  if ((options & 2) && !d->cs) spi_begin(d);
  if (n) memset(buf, 0xFF, n);
  if (d->cs && d->tx_flash && d->tx_len) {
    u8 cmd = d->tx[0];
    long size_b = flash_size();
    u8 id[3] = { 0xEF, 0x40, 0 };
    while ((1L << id[2]) < size_b) id[2]++;
    if (cmd == 0x03 && d->tx_len >= 4) {
      long addr = (long)d->tx[1] << 16 | d->tx[2] << 8 | d->tx[3];
      u32 status = flash_io(d->board, d->tx_flash, addr + d->rd_pos, buf, n, 0);
      if (status != OK) return status;
    }
    for (size_t i = 0; i < n; i++) {
      if (cmd == 0x05) buf[i] = mem(d->board)->wel[d->tx_flash] ? 0x02 : 0x00;
      if (cmd == 0x9F && d->rd_pos + i < 3) buf[i] = id[d->rd_pos + i];
    }
  }
  d->rd_pos += n;
  *done = size;
  return options & 4 ? spi_end(d) : OK;
}

u32 SPI_GetErrorCodeString(const char *language, u32 status, char *message, u32 size)
{
  (void)language;
  if (!message || !size) return INVALID_PARAMETER;
  if (status < STATUS_COUNT) snprintf(message, size, "%s", status_text[status]);
  else snprintf(message, size, "Unknown status code %u", status);
  return OK;
}

/* ---------- FTCJTAG on the A chip: a TAP that shifts out what was shifted in before ---------- */

u32 JTAG_Open(u32 *handle)
{
  LOCKED;
  char b[MAX_BOARDS][16];
  u32 status;
  if (!handle) return INVALID_PARAMETER;
  if (!boards(b)) return DEVICE_NOT_FOUND;
  *handle = open_handle(K_JTAG, b[0], 'A', &status);
  return status;
}

u32 JTAG_InitDevice(u32 h, u32 divisor)
{
  LOCKED;
  if (!get(h, K_JTAG)) return INVALID_HANDLE;
  return divisor > 0xFFFF ? INVALID_CLOCK_DIVISOR : OK;
}

u32 JTAG_Close(u32 h)
{
  LOCKED;
  struct handle *d = get(h, K_JTAG);
  if (!d) return INVALID_HANDLE;
  d->kind = 0;
  return OK;
}

u32 JTAG_GenerateClockPulses(u32 h, u32 count)
{
  LOCKED;
  struct handle *d = get(h, K_JTAG);
  if (!d) return INVALID_HANDLE;
  logf_(chip_sn(d), "JTAG CLOCK %u", count);
  return OK;
}

static int bit(const u8 *b, u32 i) { return b ? b[i / 8] >> (i % 8) & 1 : 0; }

/* One scan of bits (bit 0 of byte 0 first): rbuf gets the previous bits of that register. */
static u32 scan(u32 h, int ir, u32 bits, const u8 *wbuf, u32 wbytes, u8 *rbuf, u32 *rbytes, u32 state)
{
  struct handle *d = get(h, K_JTAG);
  u32 nbytes = (bits + 7) / 8;
  if (!d) return INVALID_HANDLE;
  if (!wbuf) return NULL_WRITE_DATA_BUFFER_POINTER;
  if (rbytes && !rbuf) return NULL_READ_DATA_BUFFER_POINTER;
  if (!bits) return INVALID_NUMBER_BITS;
  if (wbytes < nbytes) return NUMBER_BYTES_TOO_SMALL;
  if (state < 1 || state > 6) return INVALID_TAP_CONTROLLER_STATE;
  struct board_mem *m = mem(d->board);
  int k = ir ? 0 : 1;
  u8 *next = calloc(nbytes, 1);
  char *hex = calloc((bits + 3) / 4 + 1, 1);
  if (!next || !hex) { free(next); free(hex); return IO_ERROR; }
  for (u32 i = 0; i < bits; i++) next[i / 8] |= bit(wbuf, i) << (i % 8);
  if (rbuf) {
    memset(rbuf, 0, nbytes);
    for (u32 i = 0; i < bits && i < m->nbits[k]; i++) rbuf[i / 8] |= bit(m->bits[k], i) << (i % 8);
    *rbytes = nbytes;
  }
  free(m->bits[k]);
  m->bits[k] = next;
  m->nbits[k] = bits;
  for (u32 j = 0, nd = (bits + 3) / 4; j < nd; j++) {
    u32 lo = 4 * (nd - 1 - j), v = 0;
    for (u32 i = 0; i < 4 && lo + i < bits; i++) v |= bit(next, lo + i) << i;
    hex[j] = "0123456789ABCDEF"[v];
  }
  logf_(chip_sn(d), "JTAG %s %u %s", ir ? "IR" : "DR", bits, hex);
  free(hex);
  return OK;
}

u32 JTAG_Write(u32 h, int ir, u32 bits, u8 *wbuf, u32 wbytes, u32 state)
{
  LOCKED;
  return scan(h, ir, bits, wbuf, wbytes, NULL, NULL, state);
}

u32 JTAG_WriteRead(u32 h, int ir, u32 bits, u8 *wbuf, u32 wbytes, u8 *rbuf, u32 *rbytes, u32 state)
{
  LOCKED;
  if (!rbytes) return INVALID_PARAMETER;
  return scan(h, ir, bits, wbuf, wbytes, rbuf, rbytes, state);
}
