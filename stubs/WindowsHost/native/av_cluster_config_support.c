/*
 * Stand-in Windows host: not part of the product. The product's native support library
 * (av_cluster_config_support.dll), which on Windows installs agents and drives the failover cluster.
 * Here each export hands its arguments to the stand-in host, run as "dotnet WindowsHost.dll <export> <args>"
 * from the directory that holds this library, and returns whether the host succeeded.
 * Strings arrive as UTF-16 (LPWStr), booleans as 4-byte BOOL, and results go back as 1-byte bools.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

typedef uint16_t wchar16;

#define MAX_ARGS 64

typedef struct
{
    char *argv[MAX_ARGS + 4];
    int argc;
} command;

/* UTF-16 to UTF-8; NULL becomes an empty string. */
static char *utf8(const wchar16 *text)
{
    size_t length = 0;
    while (text != NULL && text[length] != 0)
    {
        length++;
    }
    char *out = malloc(length * 3 + 1);
    size_t o = 0;
    for (size_t i = 0; i < length; i++)
    {
        uint32_t c = text[i];
        if (c >= 0xD800 && c <= 0xDBFF && i + 1 < length && text[i + 1] >= 0xDC00 && text[i + 1] <= 0xDFFF)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
        }
        if (c < 0x80)
        {
            out[o++] = (char)c;
        }
        else if (c < 0x800)
        {
            out[o++] = (char)(0xC0 | (c >> 6));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            out[o++] = (char)(0xE0 | (c >> 12));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            out[o++] = (char)(0xF0 | (c >> 18));
            out[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

static void start(command *cmd, const char *export_name)
{
    Dl_info info;
    static char host[4096];
    dladdr((void *)start, &info);
    char *path = strdup(info.dli_fname);
    snprintf(host, sizeof(host), "%s/WindowsHost.dll", dirname(path));
    free(path);
    cmd->argc = 0;
    cmd->argv[cmd->argc++] = strdup("dotnet");
    cmd->argv[cmd->argc++] = strdup(host);
    cmd->argv[cmd->argc++] = strdup(export_name);
}

static void add(command *cmd, const wchar16 *text)
{
    if (cmd->argc < MAX_ARGS)
    {
        cmd->argv[cmd->argc++] = utf8(text);
    }
}

static void add_int(command *cmd, int value)
{
    char buffer[32];
    snprintf(buffer, sizeof(buffer), "%d", value);
    if (cmd->argc < MAX_ARGS)
    {
        cmd->argv[cmd->argc++] = strdup(buffer);
    }
}

/* The node count, then each node name. */
static void add_nodes(command *cmd, int number_nodes, const wchar16 **nodes)
{
    add_int(cmd, number_nodes);
    for (int i = 0; i < number_nodes; i++)
    {
        add(cmd, nodes[i]);
    }
}

/* Runs the host and tells whether it succeeded. */
static unsigned char run(command *cmd)
{
    cmd->argv[cmd->argc] = NULL;
    fflush(stdout);
    pid_t pid = fork();
    if (pid == 0)
    {
        execvp(cmd->argv[0], cmd->argv);
        _exit(127);
    }
    int status = 0;
    unsigned char ok = pid > 0 && waitpid(pid, &status, 0) == pid && WIFEXITED(status) && WEXITSTATUS(status) == 0;
    for (int i = 0; i < cmd->argc; i++)
    {
        free(cmd->argv[i]);
    }
    return ok;
}

unsigned char install_agents(int number_nodes, const wchar16 **nodes, const wchar16 *cluster_name, const wchar16 *cmd_path,
                             const wchar16 *var_dir, const wchar16 *service_name, const wchar16 *service_display_name,
                             const wchar16 *service_description, const wchar16 *service_start_name, const wchar16 *service_password,
                             const wchar16 *group_name, const wchar16 *agent_resource_name, const wchar16 *network_node_name,
                             const wchar16 *network_resource_name, const wchar16 *ip_address, const wchar16 *ip_address_resource_name,
                             const wchar16 *cluster_network_name, const wchar16 *netmask, const wchar16 *family,
                             const wchar16 *agent_parameters, const wchar16 *plugin_parameters, int activate, int registration_timeout)
{
    command cmd;
    start(&cmd, "install_agents");
    add_nodes(&cmd, number_nodes, nodes);
    const wchar16 *texts[] = { cluster_name, cmd_path, var_dir, service_name, service_display_name, service_description,
                               service_start_name, service_password, group_name, agent_resource_name, network_node_name,
                               network_resource_name, ip_address, ip_address_resource_name, cluster_network_name, netmask,
                               family, agent_parameters, plugin_parameters };
    for (size_t i = 0; i < sizeof(texts) / sizeof(texts[0]); i++)
    {
        add(&cmd, texts[i]);
    }
    add_int(&cmd, activate != 0);
    add_int(&cmd, registration_timeout);
    return run(&cmd);
}

unsigned char uninstall_agents(int number_nodes, const wchar16 **nodes, const wchar16 *pin_include)
{
    command cmd;
    start(&cmd, "uninstall_agents");
    add_nodes(&cmd, number_nodes, nodes);
    add(&cmd, pin_include);
    return run(&cmd);
}

unsigned char install_agent_service_on_nodes(int number_nodes, const wchar16 **nodes, const wchar16 *service_name,
                                             const wchar16 *service_display_name, const wchar16 *service_description,
                                             const wchar16 *service_start_name, const wchar16 *service_password)
{
    command cmd;
    start(&cmd, "install_agent_service_on_nodes");
    add_nodes(&cmd, number_nodes, nodes);
    add(&cmd, service_name);
    add(&cmd, service_display_name);
    add(&cmd, service_description);
    add(&cmd, service_start_name);
    add(&cmd, service_password);
    return run(&cmd);
}

unsigned char create_cluster_group_network_resource(const wchar16 *group_name, const wchar16 *agent_resource_name,
                                                    const wchar16 *network_node_name, const wchar16 *network_resource_name,
                                                    const wchar16 *ip_address, const wchar16 *ip_address_resource_name,
                                                    const wchar16 *cluster_network_name, const wchar16 *netmask, const wchar16 *family)
{
    command cmd;
    start(&cmd, "create_cluster_group_network_resource");
    const wchar16 *texts[] = { group_name, agent_resource_name, network_node_name, network_resource_name, ip_address,
                               ip_address_resource_name, cluster_network_name, netmask, family };
    for (size_t i = 0; i < sizeof(texts) / sizeof(texts[0]); i++)
    {
        add(&cmd, texts[i]);
    }
    return run(&cmd);
}

unsigned char create_agent_resource_in_group(const wchar16 *group_name, const wchar16 *agent_resource_name, const wchar16 *service_name,
                                             const wchar16 *network_resource_name, const wchar16 *agent_parameters)
{
    command cmd;
    start(&cmd, "create_agent_resource_in_group");
    add(&cmd, group_name);
    add(&cmd, agent_resource_name);
    add(&cmd, service_name);
    add(&cmd, network_resource_name);
    add(&cmd, agent_parameters);
    return run(&cmd);
}

unsigned char start_backup_agent(const wchar16 *agent_resource_name)
{
    command cmd;
    start(&cmd, "start_backup_agent");
    add(&cmd, agent_resource_name);
    return run(&cmd);
}

unsigned char check_registration(const wchar16 *var_dir, int registration_timeout)
{
    command cmd;
    start(&cmd, "check_registration");
    add(&cmd, var_dir);
    add_int(&cmd, registration_timeout);
    return run(&cmd);
}

unsigned char delete_agent_service_on_nodes(int number_nodes, const wchar16 **nodes, const wchar16 *service_name)
{
    command cmd;
    start(&cmd, "delete_agent_service_on_nodes");
    add_nodes(&cmd, number_nodes, nodes);
    add(&cmd, service_name);
    return run(&cmd);
}

unsigned char delete_cluster_resource(const wchar16 *resource_name)
{
    command cmd;
    start(&cmd, "delete_cluster_resource");
    add(&cmd, resource_name);
    return run(&cmd);
}

unsigned char uninitialize_agent(const wchar16 *agent_resource_name, const wchar16 *agent_parameters)
{
    command cmd;
    start(&cmd, "uninitialize_agent");
    add(&cmd, agent_resource_name);
    add(&cmd, agent_parameters);
    return run(&cmd);
}
