/*
 * stubs/fileuploader.js: a small stand-in for qq.FileUploader, the file-upload widget the upload
 * dialogs (DRM_DialogForIndividualImage, DRM_DialogForAttachment) call; no registry serves it.
 * It takes only the options those dialogs pass (element, action, params, allowedExtensions,
 * multiple, debug) and uploads each chosen file for real: a multipart POST to `action` with the
 * file in the field "qqfile" and each of `params` as a form field.
 */
var qq = qq || {};

qq.FileUploader = function (options) {
    var element = options.element;
    var allowed = (options.allowedExtensions || []).map(function (e) { return e.toLowerCase(); });
    var input = document.createElement('input');
    var list = document.createElement('ul');

    function extension(name) {
        var dot = name.lastIndexOf('.');
        return dot < 0 ? '' : name.substring(dot + 1).toLowerCase();
    }

    function log(text) {
        if (options.debug && window.console) { console.log('[uploader] ' + text); }
    }

    function upload(file) {
        var item = document.createElement('li');
        item.appendChild(document.createTextNode(file.name + ' '));
        var status = document.createElement('span');
        item.appendChild(status);
        list.appendChild(item);
        if (allowed.length && allowed.indexOf(extension(file.name)) < 0) {
            status.textContent = '不允许的文件类型，只能上传：' + allowed.join(', ');
            return;
        }
        var data = new FormData();
        var params = options.params || {};
        for (var key in params) {
            if (params.hasOwnProperty(key)) { data.append(key, params[key]); }
        }
        data.append('qqfile', file, file.name);
        var xhr = new XMLHttpRequest();
        xhr.open('POST', options.action, true);
        status.textContent = '上传中…';
        xhr.onload = function () {
            var result = {};
            try { result = JSON.parse(xhr.responseText); } catch (e) { log(e); }
            status.textContent = xhr.status === 200 && result.success ? '上传完毕' : '上传失败' + (result.error ? '：' + result.error : '');
            log(file.name + ': ' + xhr.status + ' ' + xhr.responseText);
        };
        xhr.onerror = function () { status.textContent = '上传失败'; };
        xhr.send(data);
    }

    input.type = 'file';
    input.multiple = options.multiple !== false;
    if (allowed.length) {
        input.accept = allowed.map(function (e) { return '.' + e; }).join(',');
    }
    input.onchange = function () {
        for (var i = 0; i < input.files.length; i++) { upload(input.files[i]); }
        input.value = '';
    };
    element.innerHTML = '';
    element.appendChild(input);
    element.appendChild(list);
};
