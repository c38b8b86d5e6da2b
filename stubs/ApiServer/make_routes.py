#!/usr/bin/env python3
"""Writes routes.tsv, the backend stand-in's route table, from the Library's endpoint sources.

For every method of every endpoint that EndpointFactory hands out (009_SELRELIALibrary/src/Api):
its verb, its path with the arguments it is built from as {name}, the type it sends and the type
it reads ("-" for none, "file" for the (bytes, file name) PDF calls, "url" for a reply read only
for its url), and the model (a PelleZo type) whose objects it works on: the one it sends, else the
one it reads, else the one its name names, else the one its endpoint sends most.
Run it again when an endpoint changes: python3 stubs/ApiServer/make_routes.py
"""
import os
import re

HERE = os.path.dirname(os.path.abspath(__file__))
ROOT = os.path.join(HERE, '..', '..')
API = os.path.join(ROOT, '009_SELRELIALibrary', 'src', 'Api')
# The routes whose model neither their types nor their name tell: the logo is a clinic's document,
# the identity reply names the signed-in user.
MODELS = {'ClinicEndpoint.GetClinicLogo': 'Document', 'ClinicEndpoint.GetUser': 'User'}
CALL = re.compile(r'\.(GetAsync|PostAsync|PostAsJsonAsync|PutAsync|PutAsJsonAsync|DeleteAsync|DeleteByIdAsync'
                  r'|GetItemAsync|PostItemAsync|PutItemAsync)\s*(<[^(]*>)?\s*\(')
VERBS = {'Get': 'GET', 'Post': 'POST', 'Put': 'PUT', 'Delete': 'DELETE'}
STRIP = re.compile(r'("(?:\\.|[^"\\])*")|//[^\n]*|/\*.*?\*/', re.S)


def closing(text, start, open_char, close_char):
    """Index just past the bracket that closes the one at start."""
    depth = 0
    for i in range(start, len(text)):
        depth += {open_char: 1, close_char: -1}.get(text[i], 0)
        if depth == 0:
            return i + 1
    raise ValueError('unbalanced ' + open_char)


def split_top(text, sep):
    """Splits at sep where no bracket or string is open."""
    parts, depth, quoted, current = [], 0, False, ''
    for i, c in enumerate(text):
        if c == '"' and (i == 0 or text[i - 1] != '\\'):
            quoted = not quoted
        elif not quoted and c in '(<{[':
            depth += 1
        elif not quoted and c in ')>}]':
            depth -= 1
        if c == sep and depth == 0 and not quoted:
            parts.append(current.strip())
            current = ''
        else:
            current += c
    return parts + [current.strip()] if current.strip() else parts


def short(type_name):
    """A type as the table writes it: without namespaces, nullable marks or spaces."""
    return re.sub(r'[\w.]+\.(\w+)', r'\1', type_name).replace('?', '').replace(' ', '') if type_name else '-'


def path_of(expr, locals_, params):
    """The URL expression as a path with {argument} placeholders."""
    expr = expr.strip()
    if re.fullmatch(r'\w+', expr) and expr in locals_:
        return path_of(locals_[expr], locals_, params)
    format_call = re.fullmatch(r'string\.Format\((.*)\)', expr, re.S)
    if format_call:
        text, *args = split_top(format_call.group(1), ',')
        path = path_of(text, locals_, params)
        for i, arg in enumerate(args):
            path = path.replace('{%d}' % i, path_of(arg, locals_, params))
        return path
    path = ''
    for part in split_top(expr, '+'):
        if part.startswith('$"'):
            path += re.sub(r'\{([^}]*)\}', lambda m: path_of(m.group(1), locals_, params), part[2:-1])
        elif part.startswith('"'):
            path += part[1:-1]
        elif 'BaseAddress' not in part:
            name = re.sub(r'\.ToString\([^)]*\)$', '', part).split('.')[-1]
            path += '{' + name + '}'
    return path


def type_of(arg, locals_, params, generic):
    """The type of what a call sends: a parameter's, a local's, or the call's type argument."""
    arg = arg.strip()
    if generic:
        return generic
    if arg in params:
        return params[arg]
    value = locals_.get(arg, '')
    if 'MultipartFormDataContent' in value:
        return 'multipart'
    serialized = re.search(r'SerializeObject\((\w+)\)', value)
    if serialized:
        return type_of(serialized.group(1), locals_, params, None)
    created = re.match(r'new\s+([\w.<>]+)', value)
    return created.group(1) if created else None


def route(body, params, returns):
    """(verb, path, sent type, read type) of the one call the method body makes."""
    locals_ = dict(re.findall(r'[\w.<>]+\s+(\w+)\s*=\s*([^;]*?)\s*[;)]\s', body))
    locals_.update(re.findall(r'using\s*\(\s*\w+\s+(\w+)\s*=\s*(new\s+MultipartFormDataContent)', body))
    call = CALL.search(body)
    read = None
    if 'HttpMethod.' in body:
        verb = VERBS[re.search(r'HttpMethod\.(\w+)', body).group(1)]
        uri = re.search(r'RequestUri\s*=\s*new\s+(?:System\.)?Uri\(', body)
        path = path_of(body[uri.end():closing(body, uri.end() - 1, '(', ')') - 1], locals_, params)
        content = re.search(r'Content\s*=\s*(new StringContent\(\s*(?:Newtonsoft\.Json\.)?JsonConvert\.SerializeObject\((\w+)\)|\w+)', body)
        sent = type_of(content.group(2) or content.group(1), locals_, params, None) if content else None
    else:
        end = closing(body, call.end() - 1, '(', ')')
        args = split_top(body[call.end():end - 1], ',')
        name = call.group(1)
        verb = VERBS[re.match(r'[A-Z][a-z]+', name).group(0)]
        generic = call.group(2)[1:-1] if call.group(2) else None
        path = path_of(args[0], locals_, params)
        sent = None
        if len(args) > 1 and args[1] != 'null':
            sent = type_of(args[1], locals_, params, None if name == 'GetItemAsync' else generic)
        if name.endswith('ItemAsync') and verb != 'DELETE':
            read = generic or sent
    path = '/' + path.lstrip('/')
    read_as = re.search(r'ReadAsAsync<(.*?)>\(\)', body)
    if read_as:
        read = read_as.group(1)
    elif 'ReadAsByteArrayAsync' in body:
        read = 'file' if returns.startswith('(') else 'byte[]'
    elif 'DeserializeObject<dynamic>' in body:
        read = 'url'
    return verb, path, short(sent), short(read)


def model_classes():
    """The PelleZo classes that are models (not requests) by name."""
    names = set()
    for folder, _, files in os.walk(os.path.join(ROOT, '013_PelleZo', 'src')):
        for file_name in files:
            if file_name.endswith('.cs') and 'obj' not in folder.split(os.sep):
                source = open(os.path.join(folder, file_name), encoding='utf-8-sig').read()
                if 'namespace PelleZo.ApiRequest' not in source:
                    names.update(re.findall(r'class\s+(\w+)', source))
    return names


def element(type_name):
    return re.sub(r'^List<(.*)>$', r'\1', type_name)


def methods(source):
    """(name, parameters by name, return type, body) of each public Task method."""
    for match in re.finditer(r'public\s+(?:async\s+)?(?:System\.Threading\.Tasks\.)?Task\b', source):
        i = match.end()
        returns = ''
        if source[i] == '<':
            end = closing(source, i, '<', '>')
            returns, i = source[i + 1:end - 1], end
        name = re.match(r'\s*(\w+)\s*\(', source[i:])
        open_paren = i + name.end() - 1
        close_paren = closing(source, open_paren, '(', ')')
        params = {}
        for param in split_top(source[open_paren + 1:close_paren - 1], ','):
            type_name, param_name = re.match(r'(.+?)\s+(\w+)\s*(?:=.*)?$', param).groups()
            params[param_name] = type_name
        open_brace = source.index('{', close_paren)
        yield name.group(1), params, returns, source[open_brace:closing(source, open_brace, '{', '}')]


def main():
    factory = open(os.path.join(API, 'EndpointFactory.cs'), encoding='utf-8-sig').read()
    endpoints = dict(re.findall(r'public\s+(\w+)\s+(\w+)\s*\n\s*\{\s*get', factory))
    models = model_classes()
    rows = []
    for file_name in sorted(os.listdir(API)):
        source = STRIP.sub(lambda m: m.group(1) or '', open(os.path.join(API, file_name), encoding='utf-8-sig').read())
        class_name = re.search(r'class\s+(\w+)', source)
        if not class_name or class_name.group(1) not in endpoints:
            continue
        found = [(name,) + route(body, params, returns) for name, params, returns, body in methods(source)]
        sent_models = [element(sent) for _, _, _, sent, _ in found if element(sent) in models]
        fallback = max(sent_models, key=sent_models.count) if sent_models else '-'
        for name, verb, path, sent, read in found:
            method = endpoints[class_name.group(1)] + '.' + name
            named = re.sub(r'^(Get|Delete|Insert|Update|Remove|Add|Save|Copy)|ById$|s$', '', name)
            model = MODELS.get(method) or next((t for t in (element(sent), element(read), named) if t in models), fallback)
            rows.append('\t'.join([method, verb, path, sent, read, model]))
    with open(os.path.join(HERE, 'routes.tsv'), 'w', encoding='utf-8', newline='\n') as table:
        table.write('# method\tverb\tpath\tsends\treads\tmodel  (written by make_routes.py from 009_SELRELIALibrary/src/Api)\n')
        table.write('\n'.join(sorted(rows)) + '\n')


main()
