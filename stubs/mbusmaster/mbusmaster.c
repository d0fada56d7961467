/*
 * Stand-in for the native Modbus master library libmbusmaster.dll, which can't be had here.
 * Built as libmbusmaster.so beside DorlaTra.exe; it holds only the entry points that the
 * classes in src/Modbus call. It speaks real Modbus RTU (slave address, PDU, CRC-16) over a TCP
 * stream (RTU over TCP) or a serial port ("COMn" is /dev/ttyS<n-1>). Register 1 is PDU address 0,
 * a float is IEEE 754 in two registers, high word first. Strings are UTF-16 both ways, as the
 * CharSet.Unicode imports pass them. LoadLibrary answers the program's presence check, which
 * App.config maps here from kernel32.dll.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

/* Return codes, as BusProtocolErrors names them */
#define FTALK_SUCCESS 0
#define FTALK_ILLEGAL_ARGUMENT_ERROR 1
#define FTALK_ILLEGAL_STATE_ERROR 2
#define FTALK_IO_ERROR 65
#define FTALK_OPEN_ERR 66
#define FTALK_TCPIP_CONNECT_ERR 68
#define FTALK_CONNECTION_WAS_CLOSED 69
#define FTALK_CHECKSUM_ERROR 129
#define FTALK_INVALID_FRAME_ERROR 130
#define FTALK_INVALID_REPLY_ERROR 131
#define FTALK_REPLY_TIMEOUT_ERROR 132
#define FTALK_SEND_TIMEOUT_ERROR 133
#define FTALK_MBUS_EXCEPTION_RESPONSE 160
#define FTALK_MBUS_ILLEGAL_FUNCTION_RESPONSE 161
#define FTALK_MBUS_ILLEGAL_ADDRESS_RESPONSE 162
#define FTALK_MBUS_ILLEGAL_VALUE_RESPONSE 163
#define FTALK_MBUS_SLAVE_FAILURE_RESPONSE 164

enum transport { TRANSPORT_TCP, TRANSPORT_RTU_OVER_TCP, TRANSPORT_RTU };

typedef struct
{
    enum transport transport;
    int fd;
    int timeout;        /* milliseconds */
    int retryCnt;
    int pollDelay;      /* milliseconds before each request */
    unsigned short tcpPort;
} protocol;

/* ---- error texts, kept as UTF-16 ---- */

static const struct { int code; const char *text; } errorTexts[] = {
    { FTALK_SUCCESS, "No error" },
    { FTALK_ILLEGAL_ARGUMENT_ERROR, "Illegal argument error" },
    { FTALK_ILLEGAL_STATE_ERROR, "Illegal state error (protocol not open)" },
    { FTALK_IO_ERROR, "I/O error" },
    { FTALK_OPEN_ERR, "Port or socket open error" },
    { FTALK_TCPIP_CONNECT_ERR, "TCP/IP connection error" },
    { FTALK_CONNECTION_WAS_CLOSED, "Remote peer closed connection" },
    { FTALK_CHECKSUM_ERROR, "Checksum error" },
    { FTALK_INVALID_FRAME_ERROR, "Invalid frame error" },
    { FTALK_INVALID_REPLY_ERROR, "Invalid reply error" },
    { FTALK_REPLY_TIMEOUT_ERROR, "Reply time-out" },
    { FTALK_SEND_TIMEOUT_ERROR, "Send time-out" },
    { FTALK_MBUS_EXCEPTION_RESPONSE, "Modbus exception response" },
    { FTALK_MBUS_ILLEGAL_FUNCTION_RESPONSE, "Illegal function exception response" },
    { FTALK_MBUS_ILLEGAL_ADDRESS_RESPONSE, "Illegal data address exception response" },
    { FTALK_MBUS_ILLEGAL_VALUE_RESPONSE, "Illegal data value exception response" },
    { FTALK_MBUS_SLAVE_FAILURE_RESPONSE, "Slave device failure exception response" },
};
#define ERROR_TEXT_COUNT (sizeof(errorTexts) / sizeof(errorTexts[0]))
static uint16_t errorTextsUtf16[ERROR_TEXT_COUNT][64];
static uint16_t unknownErrorUtf16[64];

static void toUtf16(const char *text, uint16_t *out, size_t size)
{
    size_t i;
    for (i = 0; i + 1 < size && text[i]; i++)
        out[i] = (unsigned char)text[i];
    out[i] = 0;
}

__attribute__((constructor)) static void initErrorTexts(void)
{
    size_t i;
    for (i = 0; i < ERROR_TEXT_COUNT; i++)
        toUtf16(errorTexts[i].text, errorTextsUtf16[i], 64);
    toUtf16("Unknown error", unknownErrorUtf16, 64);
}

const uint16_t *mbusMaster_getErrorText(int errCode)
{
    size_t i;
    for (i = 0; i < ERROR_TEXT_COUNT; i++)
        if (errorTexts[i].code == errCode)
            return errorTextsUtf16[i];
    return unknownErrorUtf16;
}

/* A UTF-16 string from the caller, as ASCII */
static void fromUtf16(const uint16_t *text, char *out, size_t size)
{
    size_t i;
    for (i = 0; i + 1 < size && text && text[i]; i++)
        out[i] = (text[i] < 128) ? (char)text[i] : '?';
    out[i] = 0;
}

/* ---- presence check ---- */

/* Loads the named library; "x.dll" is also looked for as x.so beside this library. */
void *LoadLibrary(const char *name)
{
    Dl_info self;
    char path[4096];
    char base[1024];
    char *dot;
    void *h = dlopen(name, RTLD_LAZY);
    if (h || !name)
        return h;

    strncpy(base, strrchr(name, '/') ? strrchr(name, '/') + 1 : name, sizeof(base) - 4);
    base[sizeof(base) - 4] = 0;
    dot = strrchr(base, '.');
    if (dot && strcasecmp(dot, ".dll") == 0)
        *dot = 0;
    strcat(base, ".so");
    if (dladdr((void *)LoadLibrary, &self) && self.dli_fname && strrchr(self.dli_fname, '/'))
    {
        size_t dirLength = strrchr(self.dli_fname, '/') - self.dli_fname + 1;
        if (dirLength + strlen(base) < sizeof(path))
        {
            memcpy(path, self.dli_fname, dirLength);
            strcpy(path + dirLength, base);
            h = dlopen(path, RTLD_LAZY);
        }
    }
    return h ? h : dlopen(base, RTLD_LAZY);
}

/* ---- protocol objects ---- */

static protocol *create(enum transport transport, unsigned short port)
{
    protocol *p = calloc(1, sizeof(protocol));
    if (p)
    {
        p->transport = transport;
        p->fd = -1;
        p->timeout = 1000;
        p->tcpPort = port;
    }
    return p;
}

protocol *mbusMaster_createTcpProtocol(void) { return create(TRANSPORT_TCP, 502); }
protocol *mbusMaster_createRtuOverTcpProtocol(void) { return create(TRANSPORT_RTU_OVER_TCP, 1100); }
protocol *mbusMaster_createRtuProtocol(void) { return create(TRANSPORT_RTU, 0); }

void mbusMaster_closeProtocol(protocol *p)
{
    if (p && p->fd >= 0)
    {
        close(p->fd);
        p->fd = -1;
    }
}

void mbusMaster_destroyProtocol(protocol *p)
{
    if (p)
    {
        mbusMaster_closeProtocol(p);
        free(p);
    }
}

int mbusMaster_setTimeout(protocol *p, int timeout)
{
    if (!p || timeout < 1)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    p->timeout = timeout;
    return FTALK_SUCCESS;
}

int mbusMaster_getTimeout(protocol *p) { return p ? p->timeout : -1; }

int mbusMaster_setRetryCnt(protocol *p, int retryCnt)
{
    if (!p || retryCnt < 0)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    p->retryCnt = retryCnt;
    return FTALK_SUCCESS;
}

int mbusMaster_setPollDelay(protocol *p, int pollDelay)
{
    if (!p || pollDelay < 0)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    p->pollDelay = pollDelay;
    return FTALK_SUCCESS;
}

/* Floats are always IEEE, high word first, and no 32-bit integers are read: these only accept
   the choice the program makes. */
void mbusMaster_configureIeeeFloats(protocol *p) { (void)p; }
void mbusMaster_configureLittleEndianInts(protocol *p) { (void)p; }

int mbusMaster_setTcpPort(protocol *p, short port)
{
    if (!p || p->transport == TRANSPORT_RTU || port == 0)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    p->tcpPort = (unsigned short)port;
    return FTALK_SUCCESS;
}

static long long nowMs(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000LL + ts.tv_nsec / 1000000;
}

int mbusMaster_openTcpProtocol(protocol *p, const uint16_t *hostName)
{
    char host[256];
    char port[16];
    struct addrinfo hints, *addresses, *a;
    int result = FTALK_TCPIP_CONNECT_ERR;

    if (!p || p->transport == TRANSPORT_RTU || !hostName)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    mbusMaster_closeProtocol(p);

    fromUtf16(hostName, host, sizeof(host));
    snprintf(port, sizeof(port), "%u", p->tcpPort);
    memset(&hints, 0, sizeof(hints));
    hints.ai_family = AF_INET;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, port, &hints, &addresses) != 0)
        return FTALK_TCPIP_CONNECT_ERR;

    for (a = addresses; a && p->fd < 0; a = a->ai_next)
    {
        int fd = socket(a->ai_family, a->ai_socktype | SOCK_CLOEXEC, a->ai_protocol);
        int flags;
        if (fd < 0)
            continue;
        /* Connect within the timeout */
        flags = fcntl(fd, F_GETFL);
        fcntl(fd, F_SETFL, flags | O_NONBLOCK);
        if (connect(fd, a->ai_addr, a->ai_addrlen) == 0 || errno == EINPROGRESS)
        {
            struct pollfd pfd = { fd, POLLOUT, 0 };
            int error = 0;
            socklen_t length = sizeof(error);
            if (poll(&pfd, 1, p->timeout) == 1 && getsockopt(fd, SOL_SOCKET, SO_ERROR, &error, &length) == 0 && error == 0)
            {
                fcntl(fd, F_SETFL, flags);
                p->fd = fd;
                result = FTALK_SUCCESS;
                break;
            }
        }
        close(fd);
    }
    freeaddrinfo(addresses);
    return result;
}

static speed_t toSpeed(int baudRate)
{
    switch (baudRate)
    {
        case 1200: return B1200;
        case 2400: return B2400;
        case 4800: return B4800;
        case 9600: return B9600;
        case 19200: return B19200;
        case 38400: return B38400;
        case 57600: return B57600;
        case 115200: return B115200;
        default: return 0;
    }
}

int mbusMaster_openSerialProtocol(protocol *p, const uint16_t *portName, int baudRate, int dataBits, int stopBits, int parity)
{
    char name[64];
    char device[80];
    struct termios tio;
    speed_t speed = toSpeed(baudRate);
    int number, fd;

    if (!p || p->transport != TRANSPORT_RTU || !portName || !speed || (dataBits != 7 && dataBits != 8)
        || (stopBits != 1 && stopBits != 2) || parity < 0 || parity > 2)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    fromUtf16(portName, name, sizeof(name));
    if (strncasecmp(name, "COM", 3) != 0 || (number = atoi(name + 3)) < 1)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    mbusMaster_closeProtocol(p);

    snprintf(device, sizeof(device), "/dev/ttyS%d", number - 1);
    fd = open(device, O_RDWR | O_NOCTTY | O_CLOEXEC);
    if (fd < 0)
        return FTALK_OPEN_ERR;
    if (tcgetattr(fd, &tio) != 0)
    {
        close(fd);
        return FTALK_OPEN_ERR;
    }
    cfmakeraw(&tio);
    cfsetispeed(&tio, speed);
    cfsetospeed(&tio, speed);
    tio.c_cflag &= ~(CSIZE | CSTOPB | PARENB | PARODD);
    tio.c_cflag |= CLOCAL | CREAD | ((dataBits == 7) ? CS7 : CS8);
    if (stopBits == 2)
        tio.c_cflag |= CSTOPB;
    if (parity != 0)
        tio.c_cflag |= PARENB | ((parity == 1) ? PARODD : 0);
    tio.c_cc[VMIN] = 0;
    tio.c_cc[VTIME] = 0;
    if (tcsetattr(fd, TCSANOW, &tio) != 0)
    {
        close(fd);
        return FTALK_OPEN_ERR;
    }
    tcflush(fd, TCIOFLUSH);
    p->fd = fd;
    return FTALK_SUCCESS;
}

/* ---- RTU framing ---- */

static uint16_t crc16(const uint8_t *data, size_t length)
{
    uint16_t crc = 0xFFFF;
    size_t i;
    int bit;
    for (i = 0; i < length; i++)
    {
        crc ^= data[i];
        for (bit = 0; bit < 8; bit++)
            crc = (crc & 1) ? (crc >> 1) ^ 0xA001 : crc >> 1;
    }
    return crc;
}

/* Reads exactly length bytes before the deadline */
static int readFully(protocol *p, uint8_t *buffer, size_t length, long long deadline)
{
    size_t done = 0;
    while (done < length)
    {
        struct pollfd pfd = { p->fd, POLLIN, 0 };
        long long left = deadline - nowMs();
        ssize_t n;
        if (left <= 0 || poll(&pfd, 1, (int)left) != 1)
            return FTALK_REPLY_TIMEOUT_ERROR;
        n = read(p->fd, buffer + done, length - done);
        if (n == 0)
            return (p->transport == TRANSPORT_RTU) ? FTALK_REPLY_TIMEOUT_ERROR : FTALK_CONNECTION_WAS_CLOSED;
        if (n < 0)
        {
            if (errno == EINTR || errno == EAGAIN)
                continue;
            return FTALK_IO_ERROR;
        }
        done += n;
    }
    return FTALK_SUCCESS;
}

static void discardPending(protocol *p)
{
    uint8_t scrap[256];
    struct pollfd pfd = { p->fd, POLLIN, 0 };
    if (p->transport == TRANSPORT_RTU)
        tcflush(p->fd, TCIFLUSH);
    while (poll(&pfd, 1, 0) == 1 && (pfd.revents & POLLIN) && read(p->fd, scrap, sizeof(scrap)) > 0)
        ;
}

static int exceptionResult(uint8_t code)
{
    switch (code)
    {
        case 1: return FTALK_MBUS_ILLEGAL_FUNCTION_RESPONSE;
        case 2: return FTALK_MBUS_ILLEGAL_ADDRESS_RESPONSE;
        case 3: return FTALK_MBUS_ILLEGAL_VALUE_RESPONSE;
        case 4: return FTALK_MBUS_SLAVE_FAILURE_RESPONSE;
        default: return FTALK_MBUS_EXCEPTION_RESPONSE;
    }
}

/* Sends one request PDU to the slave and reads its reply PDU (without address and CRC) into
   reply, whose length is set. */
static int transactOnce(protocol *p, int slaveAddr, const uint8_t *pdu, size_t pduLength, uint8_t *reply, size_t *replyLength)
{
    uint8_t frame[300];
    uint16_t crc;
    size_t length, expected;
    long long deadline;
    int result;

    frame[0] = (uint8_t)slaveAddr;
    memcpy(frame + 1, pdu, pduLength);
    crc = crc16(frame, pduLength + 1);
    frame[pduLength + 1] = crc & 0xFF;
    frame[pduLength + 2] = crc >> 8;

    if (p->pollDelay > 0)
        usleep(p->pollDelay * 1000);
    discardPending(p);
    if (write(p->fd, frame, pduLength + 3) != (ssize_t)(pduLength + 3))
        return FTALK_IO_ERROR;

    deadline = nowMs() + p->timeout;
    /* Address, function and one more byte tell how long the rest is */
    if ((result = readFully(p, frame, 3, deadline)) != FTALK_SUCCESS)
        return result;
    if (frame[1] & 0x80)
        expected = 5;
    else if (frame[1] == 3 || frame[1] == 4)
        expected = 3 + frame[2] + 2;
    else if (frame[1] == 5 || frame[1] == 16)
        expected = 8;
    else
        return FTALK_INVALID_FRAME_ERROR;
    if ((result = readFully(p, frame + 3, expected - 3, deadline)) != FTALK_SUCCESS)
        return result;

    crc = crc16(frame, expected - 2);
    if (frame[expected - 2] != (crc & 0xFF) || frame[expected - 1] != (crc >> 8))
        return FTALK_CHECKSUM_ERROR;
    if (frame[0] != (uint8_t)slaveAddr || (frame[1] & 0x7F) != pdu[0])
        return FTALK_INVALID_REPLY_ERROR;
    if (frame[1] & 0x80)
        return exceptionResult(frame[2]);

    length = expected - 3;
    memcpy(reply, frame + 1, length);
    *replyLength = length;
    return FTALK_SUCCESS;
}

static int transact(protocol *p, int slaveAddr, const uint8_t *pdu, size_t pduLength, uint8_t *reply, size_t *replyLength)
{
    int attempt, result = FTALK_ILLEGAL_STATE_ERROR;
    if (p->fd < 0)
        return FTALK_ILLEGAL_STATE_ERROR;
    if (slaveAddr < 1 || slaveAddr > 247)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    for (attempt = 0; attempt <= p->retryCnt; attempt++)
    {
        result = transactOnce(p, slaveAddr, pdu, pduLength, reply, replyLength);
        if (result != FTALK_REPLY_TIMEOUT_ERROR)
            break;
    }
    return result;
}

/* Reads count registers with function 3 or 4 into words */
static int readRegisters(protocol *p, int function, int slaveAddr, int startRef, uint16_t *words, int count)
{
    uint8_t pdu[5], reply[260];
    size_t replyLength;
    int i, result;

    if (!p)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    if (!words || count < 1 || count > 125 || startRef < 1 || startRef + count - 1 > 0x10000)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    pdu[0] = (uint8_t)function;
    pdu[1] = (uint8_t)((startRef - 1) >> 8);
    pdu[2] = (uint8_t)(startRef - 1);
    pdu[3] = 0;
    pdu[4] = (uint8_t)count;
    if ((result = transact(p, slaveAddr, pdu, 5, reply, &replyLength)) != FTALK_SUCCESS)
        return result;
    if (reply[1] != count * 2 || replyLength != (size_t)(2 + count * 2))
        return FTALK_INVALID_REPLY_ERROR;
    for (i = 0; i < count; i++)
        words[i] = (uint16_t)((reply[2 + i * 2] << 8) | reply[3 + i * 2]);
    return FTALK_SUCCESS;
}

static int writeRegisters(protocol *p, int slaveAddr, int startRef, const uint16_t *words, int count)
{
    uint8_t pdu[260], reply[260];
    size_t replyLength;
    int i, result;

    if (!p)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    if (!words || count < 1 || count > 123 || startRef < 1 || startRef + count - 1 > 0x10000)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    pdu[0] = 16;
    pdu[1] = (uint8_t)((startRef - 1) >> 8);
    pdu[2] = (uint8_t)(startRef - 1);
    pdu[3] = 0;
    pdu[4] = (uint8_t)count;
    pdu[5] = (uint8_t)(count * 2);
    for (i = 0; i < count; i++)
    {
        pdu[6 + i * 2] = (uint8_t)(words[i] >> 8);
        pdu[7 + i * 2] = (uint8_t)words[i];
    }
    if ((result = transact(p, slaveAddr, pdu, 6 + count * 2, reply, &replyLength)) != FTALK_SUCCESS)
        return result;
    if (memcmp(reply + 1, pdu + 1, 4) != 0)
        return FTALK_INVALID_REPLY_ERROR;
    return FTALK_SUCCESS;
}

int mbusMaster_readInputRegisters(protocol *p, int slaveAddr, int startRef, short *regArr, int refCnt)
{
    return readRegisters(p, 4, slaveAddr, startRef, (uint16_t *)regArr, refCnt);
}

int mbusMaster_readMultipleRegisters(protocol *p, int slaveAddr, int startRef, short *regArr, int refCnt)
{
    return readRegisters(p, 3, slaveAddr, startRef, (uint16_t *)regArr, refCnt);
}

static int readFloats(protocol *p, int function, int slaveAddr, int startRef, float *floats, int count)
{
    uint16_t words[124];
    int i, result;
    if (!floats || count < 1 || count > 62)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    if ((result = readRegisters(p, function, slaveAddr, startRef, words, count * 2)) != FTALK_SUCCESS)
        return result;
    for (i = 0; i < count; i++)
    {
        uint32_t bits = ((uint32_t)words[i * 2] << 16) | words[i * 2 + 1];
        memcpy(&floats[i], &bits, sizeof(float));
    }
    return FTALK_SUCCESS;
}

int mbusMaster_readInputFloats(protocol *p, int slaveAddr, int startRef, float *float32Arr, int refCnt)
{
    return readFloats(p, 4, slaveAddr, startRef, float32Arr, refCnt);
}

int mbusMaster_readMultipleFloats(protocol *p, int slaveAddr, int startRef, float *float32Arr, int refCnt)
{
    return readFloats(p, 3, slaveAddr, startRef, float32Arr, refCnt);
}

int mbusMaster_writeMultipleRegisters(protocol *p, int slaveAddr, int startRef, short *regArr, int refCnt)
{
    return writeRegisters(p, slaveAddr, startRef, (const uint16_t *)regArr, refCnt);
}

int mbusMaster_writeMultipleFloats(protocol *p, int slaveAddr, int startRef, float *float32Arr, int refCnt)
{
    uint16_t words[122];
    int i;
    if (!float32Arr || refCnt < 1 || refCnt > 61)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    for (i = 0; i < refCnt; i++)
    {
        uint32_t bits;
        memcpy(&bits, &float32Arr[i], sizeof(float));
        words[i * 2] = (uint16_t)(bits >> 16);
        words[i * 2 + 1] = (uint16_t)bits;
    }
    return writeRegisters(p, slaveAddr, startRef, words, refCnt * 2);
}

int mbusMaster_writeCoil(protocol *p, int slaveAddr, int bit, int bitVal)
{
    uint8_t pdu[5], reply[260];
    size_t replyLength;
    int result;

    if (!p || bit < 1 || bit > 0x10000)
        return FTALK_ILLEGAL_ARGUMENT_ERROR;
    pdu[0] = 5;
    pdu[1] = (uint8_t)((bit - 1) >> 8);
    pdu[2] = (uint8_t)(bit - 1);
    pdu[3] = bitVal ? 0xFF : 0x00;
    pdu[4] = 0;
    if ((result = transact(p, slaveAddr, pdu, 5, reply, &replyLength)) != FTALK_SUCCESS)
        return result;
    if (memcmp(reply, pdu, 5) != 0)
        return FTALK_INVALID_REPLY_ERROR;
    return FTALK_SUCCESS;
}
